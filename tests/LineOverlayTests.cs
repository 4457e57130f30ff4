/*
 * Checks which lines LineManager keeps in its static lists and how many vertices it sends through
 * GL each frame. Every test starts from NewScene, which wipes the static state an earlier test
 * left and adds a main camera. It then counts GL.VertexCount before and after EngineHost.Frame to
 * see how many lines were drawn.
 */
using UnityEngine;
using Xunit;

// Lines between transforms, temporary lines and removal, drawn by the camera's LineManager.
public class LineOverlayTests
{
    static Transform[] NewScene()
    {
        EngineHost.Reset();
        // The line lists are static, so without clearing them lines from an earlier test would
        // still be drawn and counted here.
        LineManager.transformLines.Clear();
        LineManager.transformLinesDictionary.Clear();
        LineManager.temporaryLines.Clear();
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        return new[] { new GameObject("A").transform, new GameObject("B").transform };
    }

    [Fact]
    public void LinesAreDrawnEachFrameAndTemporaryLinesOnlyOnce()
    {
        Transform[] ends = NewScene();
        LineManager.AddLine(ends[0], ends[1], Color.red);
        // The same pair in reverse order counts as the line already there, so the list stays at
        // one entry.
        LineManager.AddLine(ends[1], ends[0], Color.red);
        LineManager.AddTemporaryLine(Vector3.zero, Vector3.one, Color.blue);
        Assert.Single(LineManager.transformLines);

        int before = GL.VertexCount;
        EngineHost.Frame();
        // One kept line plus one temporary line give 8, so each line adds 4 to the count; on the
        // next frame only the kept line is left, giving 4.
        Assert.Equal(8, GL.VertexCount - before);
        Assert.Empty(LineManager.temporaryLines);

        before = GL.VertexCount;
        EngineHost.Frame();
        Assert.Equal(4, GL.VertexCount - before);

        LineManager.showLines = false;
        LineManager.AddTemporaryLine(Vector3.zero, Vector3.one, Color.blue);
        // Temporary lines are dropped after the frame even when showLines is off.
        EngineHost.Frame();
        LineManager.showLines = true;
        Assert.Empty(LineManager.temporaryLines);
    }

    [Fact]
    public void LinesGoWhenRemovedEitherWayOrWhenAnEndIsDestroyed()
    {
        Transform[] ends = NewScene();
        Transform third = new GameObject("C").transform;
        LineManager.AddLine(ends[0], ends[1], Color.red);
        LineManager.AddLine(ends[0], third, Color.red);

        LineManager.RemoveLine(ends[1], ends[0]);
        Assert.Single(LineManager.transformLines);

        Object.Destroy(third.gameObject);
        EngineHost.Frame();
        // Two frames run after Destroy so that the destruction and the manager's next pass have
        // both happened before the check.
        EngineHost.Frame();
        Assert.Empty(LineManager.transformLines);

        LineManager.AddLine(ends[0], ends[1], Color.red);
        Object.Destroy(ends[0].gameObject);
        Object.Destroy(ends[1].gameObject);
        EngineHost.Frame();
        EngineHost.Frame();
        // With both ends gone, the lookup dictionary is emptied as well as the list.
        Assert.Empty(LineManager.transformLinesDictionary);
    }
}
