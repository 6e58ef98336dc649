/*
 * Turns the text field into a tap-to-toggle editor. A touch ending inside its world bounding box
 * starts editing, a second such touch ends it, and a touch ending outside ends any edit in
 * progress. Editing records whether this class started an edit, while CanStartEdit blocks a new
 * edit until DoEndEditing runs, so a fresh edit waits for the base end-editing path to finish. The
 * current text is written to the console on each toggle.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
	public class EditTextField : CCTextField
	{
		CCEventListenerTouchAllAtOnce TouchListener;

		private bool Editing = false;
		private bool CanStartEdit = true;
		public EditTextField(string text, string fontName, float fontSize)
			: base(text, fontName, fontSize)
		{
		}

		public EditTextField(string text, string fontName, float fontSize, CCLabelFormat labelFormat)
			: base(text, fontName, fontSize, labelFormat)
		{
		}

		public EditTextField(string text, string fontName, float fontSize, CCSize dimensions, CCTextAlignment hAlignment)
			: base(text, fontName, fontSize, dimensions, hAlignment)
		{
		}

		public EditTextField(string text, string fontName, float fontSize, CCSize dimensions, CCTextAlignment hAlignment, CCLabelFormat labelFormat)
			: base(text, fontName, fontSize, dimensions, hAlignment, labelFormat)
		{
		}

		public EditTextField(string text, string fontName, float fontSize, CCSize dimensions, CCTextAlignment hAlignment, CCVerticalTextAlignment vAlignment)
			: base(text, fontName, fontSize, dimensions, hAlignment, vAlignment)
		{
		}

		public EditTextField(string text, string fontName, float fontSize, CCSize dimensions, CCTextAlignment hAlignment, CCVerticalTextAlignment vAlignment, CCLabelFormat labelFormat)
			: base(text, fontName, fontSize, dimensions, hAlignment, vAlignment, labelFormat)
		{
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();
			// The listener is attached only when the node enters the scene, so touches before then
			// are ignored.
			TouchListener = new CCEventListenerTouchAllAtOnce();
			TouchListener.OnTouchesEnded += OnTouchEnded;
			AddEventListener(TouchListener);
		}

		void OnTouchEnded(List<CCTouch> touches, CCEvent args)
		{
			// Any exception, including one from an empty touch list, is logged and swallowed.
			try {
				var position = touches[0].Location;
				if (BoundingBoxTransformedToWorld.ContainsPoint(position))
				{
					if (!Editing && CanStartEdit)
					{
						Edit();
						Editing = true;
						CanStartEdit = false;
						Console.WriteLine(Text);
					}
					else
					{
						EndEdit();
						Editing = false;
						Console.WriteLine(Text);
					}
				}
				else
				{
					if(Editing) {
						EndEdit();
						Editing = false;
						Console.WriteLine(Text);
					}
				}
			} catch(Exception e) {
				Console.WriteLine(e);
			}
		}

		protected override void DoEndEditing(ref string newText, ref bool canceled)
		{
			base.DoEndEditing(ref newText, ref canceled);
			// Runs after the base class has handled the new text, so tapping can start a new edit
			// only from this point.
			CanStartEdit = true;
		}
	}
}
