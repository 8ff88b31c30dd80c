/*
 * Keeps a trigger polygon on a non-simulated body as the shape that confines the main camera, and
 * resets it to 80 by 80 before the game ends.
 */
using ETModel;
using System.Linq;
using UnityEngine;

namespace ETModel
{
	public class CameraBoundEt : EtEntity
	{
		private PolygonCollider2D pCol;
		private Rigidbody2D rb;
        public CameraBoundEt()
        {
			rb = GameObject.AddComponent<Rigidbody2D>();
			rb.simulated = false;
			rb.gravityScale = 0;
			pCol = GameObject.AddComponent<PolygonCollider2D>();
			pCol.isTrigger = true;
			AddNewCol(80, 80);
			Game.UnitComponent.GetEntity<MainCameraEt>().SetBoudingShape(pCol);
			Game.DelegateComponent.SubAcion(InstanceId, RemoveAllCol, EventIdType.OnBeforeGameEnd);
		}
		public override void Dispose()
		{
			Game.DelegateComponent.UnSubAll(InstanceId);
			pCol = null;
			base.Dispose();
		}
		public void AddNewCol(float width, float height)
		{
            Vector2[] points = new Vector2[4];
            // Top edge stays at y 200 and the bottom sits at -height/2 - 35, with height made
            // positive and at least 60: width 80, height 80 gives x ±40, y from 200 down to -75.
            height = Mathf.Abs(height);
			height = Mathf.Max(60, height);
			Vector2 offset = new Vector2(0, 0);
			points[0] = offset + new Vector2(width / 2, 200);
			points[1] = offset + new Vector2(width / 2, -height / 2 - 35);
			points[2] = offset + new Vector2(-width / 2, -height / 2 -35);
			points[3] = offset + new Vector2(-width / 2, 200);
			pCol.points = points;
			// Passed again after every change so the confiner rebuilds its cached path for the new
			// points.
			Game.UnitComponent.GetEntity<MainCameraEt>().SetBoudingShape(pCol);
		}
		public void RemoveAllCol()
        {
			AddNewCol(80, 80);
		}
	}
}
