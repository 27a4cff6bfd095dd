// The start: with Unity absent, this program does the engine's part. It builds the scene, puts toys
// of every kind on the lanes, fires up the lanes as a player would, runs the loop and prints what
// the game's events report.
using System;
using NordeTix;
using NordeTix.Logic;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        GameScene scene = new GameScene();
        scene.Events.OnPaintballProjectileToyCollision += (projectile, item) => Print("hit", item);
        scene.Events.OnToyDestroyed += toy => Print("coloured", toy);
        scene.Events.OnToyEscaped += toy => Print("escaped", toy);

        LevelController level = scene.Level;
        level.PutItemOnLane(0, ConveyorBeltItemType.SplitterToy, 4).SetSkinVariation(1);
        level.PutItemOnLane(1, ConveyorBeltItemType.HidingToy, 3);
        ConveyorBeltItem laneChanger = level.PutItemOnLane(2, ConveyorBeltItemType.LaneChangerToy, 2);
        level.PutItemOnLane(3, ConveyorBeltItemType.ShootingToy, 6.4f);
        level.PutItemOnLane(0, ConveyorBeltItemType.BasicToy, 5);
        int laneChangerLaneId = 2;

        // One shot every 0.4 s, up lanes 0, 0, 1, 2 in turn, for 9.5 s of game time.
        int[] shotLanes = { 0, 0, 1, 2 };
        for (int frame = 0; Time.time < 9.5f; frame++)
        {
            if (frame % 20 == 0)
            {
                scene.Fire(shotLanes[frame / 20 % shotLanes.Length]);
            }
            EngineLoop.Frame();

            if (laneChanger.ConveyorBeltController.LaneId != laneChangerLaneId)
            {
                laneChangerLaneId = laneChanger.ConveyorBeltController.LaneId;
                Print("landed", laneChanger);
            }
        }

        foreach (ConveyorBeltController lane in level.GetConveyorBeltControllers())
        {
            foreach (ConveyorBeltItem item in lane.ConveyorBeltItems)
            {
                Print("on the lane at the end:", item);
            }
        }
    }

    private static void Print(string what, ConveyorBeltItem item)
    {
        Console.WriteLine("{0,5:F2}s lane {1} {2} {3} at {4}", Time.time, item.ConveyorBeltController.LaneId, what, item.ConveyorBeltItemType, item.transform.position);
    }
}
