/*
 * Scrolls a column of nodes up and down by touch. While a finger moves, every node shifts by the
 * touch's Y delta if the border test on the first and last node allows it. On release, MoveAll
 * glides the column every 0.025 s with a factor that starts at 0.5 and drops by 0.05 per tick, and
 * a new touch cancels the glide. EnableScrolling takes effect only after AddedToScene creates the
 * listener.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;
using System.Collections.Generic;

namespace WelmeZo
{
  public class VerticalMover : CCNode
  {
    /// <summary>
    /// The border tests read the first and last entries, so the list must not be empty.
    /// </summary>
    private List<CCNode> MovingObjectsList;
    private float MoveDelta;
    private float MoveY;
    private readonly float MinimalPosition;
    private readonly float MaximalPosition;
    private CCEventListenerTouchAllAtOnce TouchListener;

    public bool EnableScrolling
    {
      get
      {
        return TouchListener != null && TouchListener.IsEnabled;
      }
      set
      {
        if (TouchListener != null) TouchListener.IsEnabled = value;
      }
    }

    public VerticalMover(List<CCNode> movingObjects, float minimalPosition, float maximalPosition)
    {
      MovingObjectsList = movingObjects;
      MinimalPosition = minimalPosition;
      MaximalPosition = maximalPosition;
    }

    protected override void AddedToScene()
    {
      base.AddedToScene();

      TouchListener = new CCEventListenerTouchAllAtOnce
      {
        OnTouchesBegan = OnTouchesBegan,
        OnTouchesMoved = OnTouchesMoved,
        OnTouchesEnded = OnTouchesEnded
      };
      AddEventListener(TouchListener, this);
    }

    void OnTouchesBegan(List<CCTouch> touches, CCEvent touchEvent)
    {
      Unschedule(MoveAll);
    }

    void OnTouchesMoved(List<CCTouch> touches, CCEvent touchEvent)
    {
      float deltaY = touches[0].Delta.Y;

      bool leftBorderUnreached = MovingObjectsList[0].PositionY < MinimalPosition;
      bool leftScroll = deltaY < 0;

      bool rightBorderUnreached = MovingObjectsList[MovingObjectsList.Count - 1].PositionY > MaximalPosition;
      bool rightScroll = deltaY > 0;

      // A drag is applied only if both tests pass. The last node must be at or below
      // MaximalPosition unless the drag goes down, and the first node must be at or above
      // MinimalPosition unless the drag goes up.
      if ((!rightBorderUnreached || leftScroll) && (!leftBorderUnreached || rightScroll))
      {
        foreach (var obj in MovingObjectsList)
        {
          obj.PositionY += deltaY;
        }
      }
    }

    void OnTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
    {
      // Only the final delta of the first touch seeds the glide. For example, a last delta of 10
      // moves the column 5, then 4.5, then 4 units, and so on, on successive ticks.
      MoveY = touches[0].Delta.Y;
      MoveDelta = 0.5f;
      Schedule(MoveAll, 0.025f);
    }

    private void MoveAll(float delta)
    {
      bool LeftBorderRached = MovingObjectsList[0].PositionY < MinimalPosition;
      bool RightBorderReached = MovingObjectsList[MovingObjectsList.Count - 1].PositionY > MaximalPosition;

      // The glide stops at once when the first node is below MinimalPosition or the last node is
      // above MaximalPosition.
      if (RightBorderReached || LeftBorderRached)
      {
        Unschedule(MoveAll);
        return;
      }

      if (MoveDelta > 0)
      {
        foreach (var obj in MovingObjectsList)
        {
          obj.PositionY += MoveDelta * MoveY;
        }
        // About ten ticks pass before MoveDelta stops being positive, for a total of roughly 2.75
        // × MoveY.
        MoveDelta -= 0.05f;
      }
      else
      {
        Unschedule(MoveAll);
      }
    }
  }
}
