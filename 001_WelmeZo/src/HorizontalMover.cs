/*
 * Scrolls a row of nodes sideways by touch. While a finger moves, every node shifts by the touch's
 * X delta, subject to a border test on the first and last node. On release, MoveAll is scheduled
 * every 0.025 s to glide the row with a shrinking factor, and a new touch cancels that glide. The
 * listener exists only after AddedToScene, so before then EnableScrolling reads false and ignores
 * writes.
 */
using CocosSharp;
using System.Collections.Generic;

namespace WelmeZo
{
  public class HorizontalMover : CCNode
  {
    /// <summary>
    /// The border tests read only the first and last entries, so the list must not be empty.
    /// </summary>
    private List<CCNode> MovingObjectsList;
    private float MoveDelta;
    private float MoveX;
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

    public HorizontalMover(List<CCNode> movingObjects, float minimalPosition, float maximalPosition)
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
      float deltaX = touches[0].Delta.X;

      bool leftBorderUnreached = MovingObjectsList[0].PositionX > MinimalPosition;
      bool leftScroll = deltaX < 0;

      bool rightBorderUnreached = MovingObjectsList[MovingObjectsList.Count - 1].PositionX < MaximalPosition;
      bool rightScroll = deltaX > 0;

      // A drag is applied only if both tests pass. The first node must be at or left of
      // MinimalPosition unless the drag goes left, and the last node must be at or right of
      // MaximalPosition unless the drag goes right.
      if ((!leftBorderUnreached || leftScroll) && (!rightBorderUnreached || rightScroll))
      {
        foreach (var obj in MovingObjectsList)
        {
          obj.PositionX += deltaX;
        }
      }
    }

    void OnTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
    {
      // Only the final delta of the first touch seeds the glide.
      MoveX = touches[0].Delta.X;
      MoveDelta = 0.5f;
      Schedule(MoveAll, 0.025f);
    }

    private void MoveAll(float delta)
    {
      bool LeftBorderRached = MovingObjectsList[0].PositionX > MinimalPosition;
      bool RightBorderReached = MovingObjectsList[MovingObjectsList.Count - 1].PositionX < MaximalPosition;

      // The glide stops at once when the first node is right of MinimalPosition or the last node
      // is left of MaximalPosition.
      if (LeftBorderRached || RightBorderReached)
      {
        Unschedule(MoveAll);
        return;
      }

      if (MoveDelta > 0)
      {
        foreach (var obj in MovingObjectsList)
        {
          obj.PositionX += MoveDelta * MoveX;
        }
        // MoveDelta starts at 0.5 and drops by 0.05 each tick. After about ten ticks the row has
        // moved roughly 2.75 × MoveX in total; for example, a last delta of 8 adds up to about 22
        // units.
        MoveDelta -= 0.05f;
      }
      else
      {
        Unschedule(MoveAll);
      }
    }
  }
}
