/*
 * Every half second checks whether the particle system, children included, is still alive, and
 * once it has finished either deactivates or destroys this object depending on OnlyDeactivate; the
 * check starts over each time the object is enabled.
 */
using ETModel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ETModel
{
    [RequireComponent(typeof(ParticleSystem))]
    public class Helper_PartcleAutoDestruct : MonoBehaviour
    {
        public bool OnlyDeactivate;
        private void OnEnable()
        {
            StartCoroutine("CheckIfAlive");
        }

        IEnumerator CheckIfAlive()
        {
            ParticleSystem ps = GetComponent<ParticleSystem>();

            while (ps != null)
            {
                yield return new WaitForSeconds(0.5f);
                if (!ps.IsAlive(true))
                {
                    if (OnlyDeactivate)
                        gameObject.SetActive(false);
                    else
                        Game.Destroy(gameObject);
                    break;
                }
            }
        }
    }
}
