/*
 * Lets a component show or hide its own GameObject through one property.
 */
using UnityEngine;


namespace Zalmera {
    public class Blanket : MonoBehaviour {

        public bool Active{
            get { 
                // Local flag only; an inactive parent can still leave this true.
                return gameObject.activeSelf; 
            }
       
            set{ 
                gameObject.SetActive (value);
           }
        }
    
    }
}
