using UnityEngine;
using System.Collections;

//ShurikenThreadFix script for Unity 3.5
//Creates temporary particles to fix thread bug (only spawns one system per frame)
public class CFX_ShurikenThreadFix : MonoBehaviour
{
	private ParticleSystem[] systems;
	 
	 void OnEnable()
	{
		// Cached here so WaitFrame re-enables exactly the systems that were disabled.
		systems = this.GetComponentsInChildren<ParticleSystem>();
		//disable the systems now, then enable after a frame...this will cause the particle system to reset itself
		foreach(ParticleSystem system in systems)
		{
			system.enableEmission = false;
		}
		StartCoroutine("WaitFrame");
	}
	IEnumerator WaitFrame()
	{
		// Waits exactly one frame, then re-enables emission and restarts each system along with
		// its children.
		yield return null;
		//enable the systems
		foreach(ParticleSystem system in systems)
		{
			system.enableEmission = true;
			system.Play(true);
		}
	}
}
