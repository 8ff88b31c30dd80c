/*
 * MonoBehaviour with no fields or methods; attaching it adds no behavior.
 */
using UnityEngine;

namespace ETModel
{
    public class Utilities_ChangeLevelPropSize : MonoBehaviour
    {
       
    }
}
