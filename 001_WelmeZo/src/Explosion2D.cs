/*
 * Plays a one-shot flipbook: starting on the first texture, it shows the next one every 1/30
 * second, then unschedules, removes itself from its parent and disposes. The constructor reads
 * element 0, so the list must not be empty.
 */
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class Explosion2D : CCSprite
    {
		private List<CCTexture2D> TextureList;
		private int CurrentTextureFrame;

        public Explosion2D(List<CCTexture2D> textureList) : base(textureList[0], null, false)
        {
            TextureList = textureList;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
 
            Schedule(ScheduleTextureChange, 1f / 30f);
        }

		private void ScheduleTextureChange(float delta)
		{
			ChangeTexture();
		}

		/// <summary>
		/// The counter starts at 0, so the first tick shows frame 0 again; 15 textures end on the
		/// 16th tick.
		/// </summary>
		private void ChangeTexture()
		{
			if (CurrentTextureFrame < TextureList.Count)
			{
				Texture = TextureList[CurrentTextureFrame];
				CurrentTextureFrame++;
			}
			else
			{
				Unschedule(ScheduleTextureChange);
                RemoveFromParent();
                Dispose();
			}
		}
	}
}
