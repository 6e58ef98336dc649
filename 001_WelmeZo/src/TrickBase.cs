using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	#if DEBUG
	[Serializable]
	#endif
	public abstract class TrickBase
	{
		public bool Unlocked { get; private set; }
		public virtual string TrickName { get; } = "";
		public virtual int Cost { get; } = 100;
		public virtual int LevelToUnlock { get; } = 1;
		public virtual string Description { get; } = "";
        public virtual string ButtonLogo { get; } = "";

        public virtual void ClickStartedActionEvent(object sender, EventArgs args){}
		public virtual void ClickEndedActionEvent(object sender,EventArgs args){}
		public void Unlock()
		{
			Unlocked = true;
		}
		public abstract void DisableTrick();
    }
}
