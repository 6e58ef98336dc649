/*
 * Abstract base for full-screen layers on the shared control scene. It can add a back button in
 * the top-left corner, an info button in the top-right corner and a header at top centre. It
 * switches screens by popping out every other child of the scene and adding the new layer.
 * Subclasses override the click handlers, PopIn, Reset and NormalDispose. PopOut runs
 * NormalDispose before it detaches and disposes the layer.
 */
using System;
using System.Linq;
using CocosSharp;

namespace WelmeZo
{
	public abstract class BasicLayer : CCLayer, IGameLayerInterface
	{
		protected FancyButton BackspaceButton;
		protected FancyButton InfoButton;
		private CCLabel HeaderLabel;

		public BasicLayer()
		{

		}

		protected virtual void ReplaceLayer(CCLayer newLayer)
		{
			// The children are snapshotted with ToList because PopOut removes nodes from the
			// collection being walked. Each child is cast to IGameLayerInterface, so a scene child
			// of any other type throws InvalidCastException.
			foreach (IGameLayerInterface layer in GlobalVariables.ControlCocosSharpScene.Children.ToList())
			{
				if (layer != newLayer)
				{
					layer.PopOut();
				}
			}

			// A null newLayer just empties the scene.
			if (newLayer != null)
			{
				GlobalVariables.ControlCocosSharpScene.AddChild(newLayer);
			}
		}

		protected void AddBackspaceButton()
		{
			BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
			BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45f, VisibleBoundsWorldspace.MaxY - 55f);
			BackspaceButton.Click_ended += BackspaceClicked;
			AddChild(BackspaceButton);
		}

		protected void AddInfoButton()
		{
			InfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info");
			InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45f, VisibleBoundsWorldspace.MaxY - 55f);
			InfoButton.Click_ended += InfoClicked;
			AddChild(InfoButton);
		}

		protected void AddHeader(string text)
		{
			HeaderLabel = LabelCreator.CreateLabel(text, LabelCreator.FONT_NAME, LabelCreator.FONT_HEADER);
			HeaderLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 50f);
			HeaderLabel.Scale = 0.9f;
			AddChild(HeaderLabel);
		}

		protected virtual void BackspaceClicked(object sender, EventArgs e)
		{

		}

		protected virtual void InfoClicked(object sender, EventArgs e)
		{

		}


		#region IGameInterface methods

		public virtual void PopIn()
		{

		}

		public virtual void PopOut()
		{
			// Subclass cleanup runs while the layer is still attached. The layer is then removed
			// with cleanup and disposed.
			NormalDispose();

			RemoveFromParent(true);
			Dispose();
		}

		public virtual void Reset()
		{

		}

		protected virtual void NormalDispose()
		{

		}

		#endregion
	}
}
