/*
 * Wraps the scene camera and its Cinemachine virtual camera; Awake must run first to find them,
 * aim the virtual camera at the target and subscribe to game events. Game start zooms the lens to
 * 40 before offset events may widen it, the menu zooms from 2 to 12, and win or lose turns off the
 * virtual camera while tweens lift the root and zoom out. Update also samples the frame rate to
 * decide on post-processing.
 */
using Cinemachine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace ETModel
{
	[Serializable]
	[HideInHierarchy]
	public partial class MainCameraEt : EtEntity
	{
		[InjectUnity]
		private PostProcessVolume _postprocessVolume;

		private CinemachineVirtualCamera _cmVcam1;
		private CinemachineConfiner _confiner;
		public Camera camera;
		public bool isTransitioned;

		private Tweener _tween;
		private Tweener _tween2;

		public override void Dispose()
		{
			Game.DelegateComponent?.UnSubAll(InstanceId);
			_postprocessVolume = null;
			Game.Destroy(_cmVcam1.gameObject);
			_cmVcam1 = null;
			_confiner = null;
			camera = null;
			_tween?.Kill();
			_tween = null;
			_tween2?.Kill();
			_tween2 = null;
			base.Dispose();
		}

		/// <summary>
		/// Adopts the instantiated camera object. The virtual camera (with its confiner) may sit
		/// on a child; the post-process volume is injected from the descendant named after its
		/// field. The virtual camera follows camTarget from now on.
		/// </summary>
		private void Awake(GameObject go, Transform camTarget)
		{
			SetHierachyGo(go);
			camera = go.GetComponentInChildren<Camera>(true);
			_cmVcam1 = go.GetComponentInChildren<CinemachineVirtualCamera>(true);
			_confiner = _cmVcam1.GetComponent<CinemachineConfiner>();
			InjectHelper.Inject(this, go.transform);
			_cmVcam1.Follow = camTarget;
			// Holds up to eight one-second frame counts for the rate check in Update.
			frameQ = new Queue<int>(8);
			Game.DelegateComponent.Sub<CameraOffsetData>(InstanceId, OnCameraOffsetChange, EventIdType.OnValueChange);
			Game.DelegateComponent.SubAcion(InstanceId, OnGameStart, EventIdType.OnGameStart);
			Game.DelegateComponent.SubAcion(InstanceId, OnGotoMenu, EventIdType.OnGotoMenu);
			Game.DelegateComponent.SubAcion(InstanceId, OnBeforeWinOrLose, EventIdType.OnBeforeWinOrLose);
		}

		private int time0 = -300;
		private void Update()
		{
			frame++;
			// Unscaled time keeps the one-second window real even when the time scale changes.
			timer += Time.unscaledDeltaTime;
            if (timer > 1)
            {
                if (frameQ.Count > 7)
                {
					frameQ.Dequeue();
				}
				frameQ.Enqueue(frame);
				timer = 0;
				frame = 0;
				// Averages only once eight samples exist: eight counts summing to 200 give 25,
				// under 30, so post-processing turns off.
				if (frameQ.Count > 7)
                {
					var fpsAvg = 0f;
                    foreach (var item in frameQ)
                    {
						fpsAvg += item;
					}
					fpsAvg /= frameQ.Count;
					if (fpsAvg < 30)
                    {
						_postprocessVolume.enabled = false;
                    }
                }
			}
		}

		private int time5;
		private int frame;
		private float timer;
		private Queue<int> frameQ;
		private void OnCameraOffsetChange(CameraOffsetData x)
		{
			// Ignored until the game-start zoom has finished; OnGotoMenu clears the flag again.
			if (isTransitioned)
			{
				// An offset of (6, 8) has length 10, giving size 36 + 5 = 41.
				_cmVcam1.m_Lens.OrthographicSize = 36 + x.offset.magnitude / 2;
			}
		}

		private void OnBeforeWinOrLose()
		{
			_cmVcam1?.gameObject.SetActive(false);
			var pos = GameObject.transform.position;
			_tween?.Kill();
			// Moves to x 0, 50 units above the current height, over one second while the camera's
			// own lens zooms to 85.
			_tween = GameObject.transform.DOMove(new Vector3(0, pos.y + 50, pos.z), 1);
			_tween2?.Kill();
			_tween2 = camera.DOOrthoSize(85, 1);
			var bg = GameObject.Find("SideBg(Clone)");
			if (bg)
			{
				bg.gameObject.SetActive(false);
			}
        }

		private void OnGameStart()
		{
            try
            {
				_cmVcam1?.gameObject.SetActive(true);
				_tween2?.Kill();
				_tween?.Kill();
				// Tweens the lens size to 40 over half a second; its completion is what sets
				// isTransitioned.
				_tween = DOTween.To(() => _cmVcam1.m_Lens.OrthographicSize,
					x => _cmVcam1.m_Lens.OrthographicSize = x,
					40, 0.5f);
				_tween.onComplete += () =>
				{
					isTransitioned = true;
				};
			}
			catch (Exception e) { Log.Error(e.Message); }
		}
		private void OnGotoMenu()
		{
			_cmVcam1?.gameObject.SetActive(true);
			isTransitioned = false;
			_tween2?.Kill();
			_tween?.Kill();
			// Snaps the lens to 2 first so the tween always zooms out from there to 12 over two
			// seconds.
			_cmVcam1.m_Lens.OrthographicSize = 2;
			_tween2 = DOTween.To(() => _cmVcam1.m_Lens.OrthographicSize,
				x => _cmVcam1.m_Lens.OrthographicSize = x,
				12, 2);
		}

		public void SetBoudingShape(PolygonCollider2D p)
		{
			// A null or destroyed collider is ignored and the confiner keeps its previous shape;
			// the path cache is invalidated so the new shape takes effect.
			if (p)
			{
				try
				{
					_confiner.m_BoundingShape2D = p;
					_confiner.InvalidatePathCache();
				}catch(Exception e) { Log.Error(e.Message); }
			}
		}

		[ObjectSystem]
		class AwakeSys : AwakeSystem<MainCameraEt, GameObject, Transform>
		{
			public override void Awake(MainCameraEt self, GameObject go, Transform camTarget)
			{
				self.Awake(go, camTarget);
			}

		}
		[ObjectSystem]
		class UpdateSys : UpdateSystem<MainCameraEt>
		{
			public override void Update(MainCameraEt self)
			{
				self.Update();
			}

		}
	}
}
