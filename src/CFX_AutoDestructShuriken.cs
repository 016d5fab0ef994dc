using UnityEngine;
using System.Collections;

//AutoDestruct script version with Shuriken support
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	//Enable this to deactivate instead of destroy
	public bool OnlyDeactivate;
	
	void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}
	IEnumerator CheckIfAlive()
	{
		while(true)
		{
			// Checks twice a second instead of every frame. IsAlive(true) also counts child
			// particle systems.
			yield return new WaitForSeconds(0.5f);
			if(!GetComponent<ParticleSystem>().IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					this.gameObject.SetActive(false);
				}
				else
					GameObject.Destroy(gameObject);
				// Stops the loop so the object is not deactivated or destroyed more than once.
				break;
			}
		}
	}
}
