/*
 * Spawns a group of EnemyDrone objects in a fixed pattern just past the right edge of the visible
 * area. The formation node holds no drones itself: when it is added to a scene, CreateFormation
 * adds each drone to the formation's own parent at z 10, records it in the shared drone list, and
 * passes along the shared shot and dead-object lists. SetDroneType must be called before the node
 * is added, or the drones use the Purple default.
 */
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class EnemyDroneFormation : CCNode
    {
        private FormationTypes FormationType;

        private readonly List<Shot> EnemyShotsList;
        private readonly List<EnemyDrone> EnemyDronesList;
        private readonly List<CCSprite> DeadEnemyObjectsList;

        private System.Random RandomGenerator;

        private DroneTypes DroneType = DroneTypes.Purple;

        public EnemyDroneFormation(FormationTypes type, List<Shot> enemyShotsList, List<EnemyDrone> enemyDronesList, List<CCSprite> deadEnemyObjectsList)
        {
            FormationType = type;

            EnemyShotsList = enemyShotsList;
            EnemyDronesList = enemyDronesList;
            DeadEnemyObjectsList = deadEnemyObjectsList;

            RandomGenerator = new System.Random();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            CreateFormation();
        }

        public void SetDroneType(DroneTypes type)
        {
            DroneType = type;
        }

        /// <summary>
        /// A FormationTypes value with no case here spawns nothing.
        /// </summary>
        private void CreateFormation()
        {
            switch (FormationType)
            {
                case FormationTypes.Line:
                    CreateLineFormation();
                    break;
        
                case FormationTypes.Triangle:
                    CreateTriangleFormation();
                    break;

                case FormationTypes.Square:
                    CreateSquareFormation();
                    break;
            }
        }

        /// <summary>
        /// Four drones in one column at MaxX + 200, 150 units apart and centred on MidY at offsets
        /// -225, -75, 75 and 225; all move toward negative X with no distance limit.
        /// </summary>
        private void CreateLineFormation()
        {
            for (int i = 0; i < 4; i++)
            {
                var nextDrone = new EnemyDrone(DroneType, EnemyShotsList, DeadEnemyObjectsList)
                {
                    FormationDrone = true,
                    Position = new CCPoint(Parent.VisibleBoundsWorldspace.MaxX + 200, Parent.VisibleBoundsWorldspace.MidY - 225 + i * 150)
                };

                Parent.AddChild(nextDrone, 10);
                EnemyDronesList.Add(nextDrone);

                nextDrone.StartVerticalMovement();
            }
        }

        /// <summary>
        /// An arrowhead pointing toward negative X: the lead drone on MidY at MaxX + 200 and two
        /// trailing drones 150 units further right at MidY - 75 and MidY + 75.
        /// </summary>
        private void CreateTriangleFormation()
        {
            var drone1 = new EnemyDrone(DroneType, EnemyShotsList, DeadEnemyObjectsList)
            {
                FormationDrone = true,
				Position = new CCPoint(Parent.VisibleBoundsWorldspace.MaxX + 200, Parent.VisibleBoundsWorldspace.MidY)
			};
            Parent.AddChild(drone1, 10);
            drone1.StartVerticalMovement();
            EnemyDronesList.Add(drone1);

            var drone2 = new EnemyDrone(DroneType, EnemyShotsList, DeadEnemyObjectsList)
			{
                FormationDrone = true,
				Position = new CCPoint(Parent.VisibleBoundsWorldspace.MaxX + 350, Parent.VisibleBoundsWorldspace.MidY - 75)
			};
            Parent.AddChild(drone2, 10);
            drone2.StartVerticalMovement();
            EnemyDronesList.Add(drone2);

            var drone3 = new EnemyDrone(DroneType, EnemyShotsList, DeadEnemyObjectsList)
			{
                FormationDrone = true,
				Position = new CCPoint(Parent.VisibleBoundsWorldspace.MaxX + 350, Parent.VisibleBoundsWorldspace.MidY + 75)
			};
            Parent.AddChild(drone3, 10);
            drone3.StartVerticalMovement();
            EnemyDronesList.Add(drone3);
        }

        /// <summary>
        /// A 2 by 2 block with columns at MaxX + 200 and MaxX + 350 and rows at MidY - 75 and MidY
        /// + 75. One coin flip and one distance serve all four drones: 300..599 plus 0..399 gives
        /// 300 to 998, e.g. 450 + 120 = 570. On 0 each drone bounces along Y and stops moving in X
        /// after that distance; on 1 it moves in X without limit.
        /// </summary>
        private void CreateSquareFormation()
        {
            int moveHorType = RandomGenerator.Next(2);
            float verticalMove = RandomGenerator.Next(300, 600) + RandomGenerator.Next(400);

            for (int i = 0; i < 2; i++)
            {
				for (int j = 0; j < 2; j++)
				{
                    var nextDrone = new EnemyDrone(DroneType, EnemyShotsList, DeadEnemyObjectsList)
					{
                        FormationDrone = true,
						Position = new CCPoint(Parent.VisibleBoundsWorldspace.MaxX + 200 + j * 150, Parent.VisibleBoundsWorldspace.MidY - 75 + i * 150)
					};

					Parent.AddChild(nextDrone, 10);
					EnemyDronesList.Add(nextDrone);

                    if (moveHorType == 0)
                    {
						nextDrone.StartHorizontalMovement();
                        nextDrone.StartVerticalMovement(verticalMove);
                    }
					else
                    {
                        nextDrone.StartVerticalMovement();
                    }
				}
			}
        }
    }
}
