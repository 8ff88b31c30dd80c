/*
 * Represents a node in the UI tree: each UI holds a named GameObject, its child UIs keyed by name,
 * and one UIBaseComponent that drives the panel. Children added with AddUI get this node as parent
 * and are disposed along with it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ETModel
{
    /// <summary>
    /// UI实体
    /// </summary>
	[HideInHierarchy]
	public sealed class UI: EtEntity
	{
		[ObjectSystem]
		public class AwakeSystem : ETModel.AwakeSystem<UI, string, GameObject>
		{
			public override void Awake(UI self, string name, GameObject gameObject)
			{
				self.Awake(name, gameObject);
			}
		}

		[SerializeField]
		private string _name;

		public string Name
		{
			get
			{
				return this._name;
			}
		}

		public UIBaseComponent UiComponent { get; private set; }

		public Dictionary<string, UI> childrenDict = new Dictionary<string, UI>();
		
		private void Awake(string name, GameObject gameObject)
		{
			// Clearing first keeps a reused entity from carrying old children; ComponentView links
			// the GameObject back to this entity.
			this.childrenDict.Clear();

			ComponentView comp = gameObject.AddComponent<ComponentView>();
			comp.Component = this;

			this._name = name;

			this.GameObject = gameObject;
		}
		
		public override void Dispose()
		{
			// Repeated Dispose calls return here, so children are not disposed twice.
			if (this.IsDisposed)
			{
				return;
			}

			foreach (UI ui in this.childrenDict.Values)
			{
				ui.Dispose();
			}
			this.childrenDict.Clear();

			base.Dispose();
		}

		public void SetAsFirstSibling()
		{
			this.GameObject.transform.SetAsFirstSibling();
		}

		public void AddUI(UI ui)
		{
			// Dictionary.Add throws when a child with the same name already exists.
			this.childrenDict.Add(ui.Name, ui);
			ui.Parent = this;
		}

		public void RemoveUI(string name)
		{
			UI ui;
			if (!this.childrenDict.TryGetValue(name, out ui))
			{
				return;
			}

			// The child leaves the map before it is disposed; an unknown name is ignored.
			this.childrenDict.Remove(name);
			ui.Dispose();
		}

		public UI GetUI(string name)
		{
			UI child;
			if (this.childrenDict.TryGetValue(name, out child))
			{
				return child;
			}
			// A missing name is logged and returns null, so callers must check the result.
			Log.Error("Cannot find child UI : " + name);
			return null;
		}

		#region AddComponent

		public K AddUiComponent<K>() where K : UIBaseComponent, new()
		{
			// Each overload stores the new component as UiComponent and sets its ui
			// back-reference; a second call replaces the stored reference.
			this.UiComponent = this.AddComponent<K>();
			this.UiComponent.ui = this;
			return (K)this.UiComponent;
		}

		public K AddUiComponent<K, P1>(P1 p1) where K : UIBaseComponent, new()
		{
			this.UiComponent = this.AddComponent<K, P1>(p1);
			this.UiComponent.ui = this;
			return (K)this.UiComponent;
		}

		public K AddUiComponent<K, P1, P2>(P1 p1, P2 p2) where K : UIBaseComponent, new()
		{
			this.UiComponent = this.AddComponent<K, P1, P2>(p1, p2);
			this.UiComponent.ui = this;
			return (K)this.UiComponent;
		}

		public K AddUiComponent<K, P1, P2, P3>(P1 p1, P2 p2, P3 p3) where K : UIBaseComponent, new()
		{
			this.UiComponent = this.AddComponent<K, P1, P2, P3>(p1, p2, p3);
			this.UiComponent.ui = this;
			return (K)this.UiComponent;
		}
        #endregion
    }
}
