using System;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void GearboxShiftsUpAboveOneDownBelowThreeQuartersHoldsBetweenAndStaysInRange()
    {
        TransmissionController gearbox = new GameObject().AddComponent<TransmissionController>();
        gearbox.Gear = 1;
        gearbox.ShiftGears(1.01f);
        Assert.Equal(2, gearbox.Gear);
        gearbox.ShiftGears(0.74f);
        Assert.Equal(1, gearbox.Gear);
        gearbox.ShiftGears(1f);
        gearbox.ShiftGears(0.75f);
        Assert.Equal(1, gearbox.Gear);

        gearbox.Gear = gearbox.GearRatio.Length - 1;
        gearbox.ShiftGears(2f);
        Assert.Equal(gearbox.GearRatio.Length - 1, gearbox.Gear);
        gearbox.Gear = 0;
        gearbox.ShiftGears(0f);
        Assert.Equal(0, gearbox.Gear);
    }

    [Fact]
    public void TerrainSurfaceReadsACellsMixAndItsDominantLayerKeepingTheLowerOnATie()
    {
        World.Play("TerrainTest");
        Assert.Equal(2, TerrainSurface.GetMainTexture(new Vector3(-145f, 10f, -135f)));

        Terrain.activeTerrain.terrainData.SetAlphamaps(0, 0, new float[,,] { { { 0.2f, 0.4f, 0.4f }, { 0f, 0f, 0f } } });
        Assert.Equal(new[] { 0.2f, 0.4f, 0.4f }, TerrainSurface.GetTextureMix(new Vector3(-145f, 10f, -145f)));
        Assert.Equal(1, TerrainSurface.GetMainTexture(new Vector3(-145f, 10f, -145f)));
        Assert.Equal(0, TerrainSurface.GetMainTexture(new Vector3(-135f, 10f, -145f)));
    }

    [Fact]
    public void WaypointsGiveTheClosestTheNextThePoseTheCurveAndThePosition()
    {
        World.Play("TerrainTest");
        WaypointController waypoints = World.Player.Waypoints;
        Vector3 third = World.Waypoint(3).position;

        Assert.Equal(3, waypoints.GetClosestId(third + new Vector3(32f, 0f, 0f)));
        Assert.Equal(0, waypoints.GetClosestId(World.Waypoint(2).position + new Vector3(0f, 0f, -34f)));
        Assert.Equal(4, waypoints.GetNextId(third + new Vector3(26f, 0f, 0f), 3));
        Assert.Equal(3, waypoints.GetNextId(third + new Vector3(28f, 0f, 0f), 3));
        Assert.Equal(0, waypoints.GetNextId(World.Waypoint(7).position, 7));

        Transform pose = waypoints.GetPositionAndNormal(7);
        Assert.Same(World.Waypoint(7), pose);
        World.Near((World.Waypoint(0).position - pose.position).normalized, pose.forward);
        World.Near(Vector3.up, pose.up);
        // Climbing to the next waypoint, the pose stands on the ground under it, so it does not roll.
        World.Waypoint(0).position += new Vector3(0f, 20f, 0f);
        Assert.Equal(0f, waypoints.GetPositionAndNormal(7).right.y, 4);

        // The loop turns right (clockwise seen from above) by an eighth of a turn at each waypoint;
        // with waypoint 2 moved out, the second triple from 6 is (0, 1, 2), two points on.
        Assert.Equal(MathF.PI / 8f, waypoints.GetCurve(6, 1), 4);
        // From 1 the loop heads west, where the headings pass from pi to -pi.
        Assert.Equal(MathF.PI / 8f, waypoints.GetCurve(1, 1), 4);
        World.Waypoint(2).position += new Vector3(0f, 0f, -20f);
        Assert.Equal(waypoints.GetCurve(6, 1) + waypoints.GetCurve(0, 1), waypoints.GetCurve(6, 2), 4);
        Assert.Equal(third, waypoints.GetAsVector3(3));
    }
}
