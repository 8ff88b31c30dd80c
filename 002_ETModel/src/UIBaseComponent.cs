/*
 * Base for panel components: Show activates the owning UI, places it on defaultLayer if hidden,
 * then runs OnShowing and onShowed. Close hides the UI and moves it to the Hiden layer unless it
 * is being removed, then runs OnClosing, the one-time close handlers and onClosed.
 */
using System;

namespace ETModel
{
	public abstract class UIBaseComponent : EtComponent
	{
		public UI ui;

		//当前view的层级
		public EWindowLayer currentLayer;

		public EWindowLayer defaultLayer;
		
		//关闭时的一次性事件
		public event Func<ETTask> onClosedOneTime;

		//显示后的事件
		public event Func<ETTask> onShowed;

		//关闭的事件
		public event Func<ETTask> onClosed;

		

		public abstract ETTask OnShowing();
        public abstract ETTask OnClosing();

		//正在显示
		public bool IsInShow
		{
			get
			{
				// Any layer other than Hiden counts as shown.
				return this.currentLayer != EWindowLayer.Hiden;
			}
		}

		//显示UI的方法
		public virtual async ETTask Show()
		{
			//自身的激活
			this.GetParent<UI>().GameObject.SetActive(true);

			//显示在某一个层级上
			if (!this.IsInShow)
			{
				Game.Scene.GetComponent<UIComponent>().SetViewParent(this.ui, this.defaultLayer);
			}
			
			//固有的事件
			await this.OnShowing();
			
			//显示后的事件
			if (null != this.onShowed)
			{
				// For a multicast event, Invoke returns only the last handler's task, so only that
				// one is awaited.
				await this.onShowed.Invoke();
			}
		}

		//关闭时候的事件
		public virtual async ETTask Close(bool isToRemove = false)
		{
			if (!isToRemove)
			{
				//隐藏UI
				this.GetParent<UI>().GameObject.SetActive(false);
				//隐藏时的层级...
				Game.Scene.GetComponent<UIComponent>().SetViewParent(this.ui, EWindowLayer.Hiden);
			}
			
			//关闭时的事件众
			await this.OnClosing();

			if (null != this.onClosedOneTime)
			{
				// The handlers are cleared after running, so they fire on one close only.
				await this.onClosedOneTime.Invoke();
				//一次性事件的事件
				this.onClosedOneTime = null;
			}

			if (null != this.onClosed)
			{
				await this.onClosed.Invoke();
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			
			this.onClosedOneTime = null;
			this.onShowed = null;
			this.onClosed = null;
			
			// The reset makes IsInShow read false after disposal.
			this.currentLayer = EWindowLayer.Hiden;
		}
		
	}

}
