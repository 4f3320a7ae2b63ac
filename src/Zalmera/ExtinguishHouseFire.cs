/*
 * Each particle hit shrinks the child's particleScale by 0.03 and plays the smoke; a hit at zero
 * or below destroys the parent object.
 */
using UnityEngine;

namespace Zalmera
{
	public class ExtinguishHouseFire : MonoBehaviour
	{
		public ParticleSystem smoke;

		void OnParticleCollision(GameObject coll){
			if(GetComponentInChildren<ParticleScaler>())
			{
				if(GetComponentInChildren<ParticleScaler>().particleScale > 0)
				{
					GetComponentInChildren<ParticleScaler>().particleScale -= 0.03f;
					smoke.Play();
				}
				else
				{
					Destroy(transform.parent.gameObject);
				}
				
			}
		}

	}
}
