/*
 * A base sprite ringed by twelve LED sprites that shows a rotating red gradient. When the sprite
 * is added to a scene, it lays the LEDs on a circle, paints them all with CurrentColor and
 * schedules SchedulePulsate every 0.1 s. Each tick recolors the ring starting from CurrentIndex,
 * then moves that index on by one and wraps it at 12.
 */
using CocosSharp;
using System.Collections.Generic;

namespace WelmeZo
{
  public class DroneAcademyBase : CCSprite
  {
    private int CurrentIndex;
    private List<CCSprite> CircleLedsSpriteList = new List<CCSprite>();
    private CCColor3B CurrentColor = CCColor3B.Red;

    public DroneAcademyBase() : base("images/ld/TopBase.png")
    {
    }

    protected override void AddedToScene()
    {
      base.AddedToScene();

      // Each LED is placed 30 degrees further round than the last: a point 30 units above the
      // center is rotated by i × −30°, converted to radians. LED 6 therefore sits 30 units below
      // the center.
      float angleBy = -30f;
      for (int i = 0; i < 12; i++)
      {
        CCSprite ind = new CCSprite("baseLed.png")
        {
          Position = CCPoint.RotateByAngle(new CCPoint((float)ContentSize.Center.X, (float)ContentSize.Center.Y + 30), ContentSize.Center, (float)((i * angleBy * System.Math.PI) / 180)),
          Scale = 2
        };
        AddChild(ind);
        CircleLedsSpriteList.Add(ind);
      }

      ChangeRingColor(CurrentColor);
      Schedule((del) => SchedulePulsate(del), 0.1f);
    }

    public void ChangeRingColor(CCColor3B newColor)
    {
      foreach (var led in CircleLedsSpriteList)
      {
        led.Color = newColor;
      }
    }

    private void SchedulePulsate(float delta)
    {
      CCColor3B colorforSet = CurrentColor;
      int index = 0;

      // Visits every LED once, starting at CurrentIndex and wrapping past the end. The list is
      // read from its end, so the gradient runs in reverse list order, and the first LED visited
      // keeps CurrentColor unchanged.
      for (int i = CurrentIndex; i < CurrentIndex + CircleLedsSpriteList.Count; i++)
      {
        int ind = i < CircleLedsSpriteList.Count ? i : i - CircleLedsSpriteList.Count;
        CircleLedsSpriteList[CircleLedsSpriteList.Count - 1 - ind].Color = colorforSet;
        index++;
        // power grows from about 0.54 at index 1 to 1.0 at index 12, so green and blue fall from
        // 117 to 0. For example, index 6 gives power 0.75; 255 × 0.75 truncates to 191, which
        // leaves G and B at 64. Red keeps CurrentColor's value.
        float power = ((index / (float)12) * 0.5f) + 0.5f;
        colorforSet = new CCColor3B(CurrentColor.R, (byte)(255 - (byte)(255 * power)), (byte)(255 - (byte)(255 * power)));
      }

      CurrentIndex++;
      CurrentIndex = CurrentIndex < 12 ? CurrentIndex : CurrentIndex - 12;
    }
  }
}
