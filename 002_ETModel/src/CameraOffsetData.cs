/*
 * Offset whose length widens the main camera's lens after its transition.
 */
using UnityEngine;

namespace ETModel
{
    public class CameraOffsetData
    {
		public Vector2 offset;
    }
}
