/*
 * Exercises the shared library code outside the game flow: the pools, encoding and math helpers,
 * random numbers, timing, files, HTTP, the IP and connection checks, touch lines and polygons,
 * digit drawing, the slot reel, the rank scroll panel and the effect pool. Network tests talk to a
 * local server and wait through Pump, which steps frames with a short real sleep until a condition
 * holds or the frame budget runs out. Tests needing the menu scene call Launch first; the rest
 * build their own objects and advance time with Host.Frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using IceEngine.Utils;
using UnityEngine;
using Xunit;

/// <summary>The library parts' public calls: IceEngine.Utils, TouchLine and ShapeUtility, Numeric, IceSlot, IceScrollPanel, Effects.</summary>
public class LibraryTests : GameTest
{
    /// <summary>
    /// Records disposal, so a test can see which pooled objects a pool disposed.
    /// </summary>
    private sealed class Resource : IDisposable
    {
        public bool disposed;
        public void Dispose() { disposed = true; }
    }

    /// <summary>Frames go by in real time, so that the network can answer, until done or the count runs out.</summary>
    private static void Pump(Func<bool> done, int frames = 300)
    {
        // Each frame also waits 33 ms of real time, so the default 300 frames allow about ten
        // seconds.
        for (int i = 0; i < frames && !done(); i++)
        {
            Host.Frames(1);
            Thread.Sleep(33);
        }
    }

    [Fact]
    public void Pools_hand_back_the_last_added_skip_duplicates_and_gc_down_to_their_size()
    {
        Resource[] r = Enumerable.Range(0, 4).Select(i => new Resource()).ToArray();
        // Key 7 is given a size of 2 and receives four objects.
        SafeObjPool<Resource>.Init(7, 2);
        foreach (Resource x in r) SafeObjPool<Resource>.Add(7, x);
        // Adding r[0] a second time leaves the count at 4, because duplicates are skipped.
        SafeObjPool<Resource>.Add(7, r[0]);
        Assert.Equal(4, SafeObjPool<Resource>.GetPool(7).Count);
        // GC trims the pool to its size, keeping the first two added and disposing r[2] and r[3].
        SafeObjPool<Resource>.GC();
        Assert.Equal(new[] { r[0], r[1] }, SafeObjPool<Resource>.GetPool(7));
        Assert.True(r[3].disposed && r[2].disposed && !r[1].disposed);
        // Get hands back the last entry, r[1], and removes it.
        Assert.Same(r[1], SafeObjPool<Resource>.Get(7));
        // Clearing with true disposes what is left, here r[0].
        SafeObjPool<Resource>.Clear(7, true);
        Assert.True(r[0].disposed);
        Assert.Null(SafeObjPool<Resource>.Get(7));
        // An unknown key gives null, not an empty pool.
        Assert.Null(SafeObjPool<Resource>.GetPool(8));

        ObjPool.Init(7, 1);
        ObjPool.Add(7, r[2]);
        ObjPool.Add(7, "second");
        ObjPool.Add(7, "second");
        Assert.Equal(2, ObjPool.GetPool(7).Count);
        Assert.Equal(1, ObjPool.GetSize(7));
        // GetSize gives int.MaxValue for a key never initialised.
        Assert.Equal(int.MaxValue, ObjPool.GetSize(8));
        // GC down to size 1 keeps r[2], the first added; one Get then empties the pool.
        ObjPool.GC(7);
        Assert.Same(r[2], ObjPool.Get(7));
        Assert.Null(ObjPool.Get(7));
        ObjPool.Clear();
        Assert.Null(ObjPool.GetPool(7));
    }

    [Fact]
    public void Encoding_and_number_utilities_compute_their_values()
    {
        Assert.Equal("aGVsbG8gbW90bw==", Base64Util.Encode("hello moto"));
        Assert.Equal("hello moto", Base64Util.Decode("aGVsbG8gbW90bw=="));
        // Md5 returns upper-case hex; the second case hashes a non-ASCII character.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", MCryptUtil.Md5("abc"));
        Assert.Equal("837D4938EC1D5836484D61218C11C6FE", MCryptUtil.Md5("ø"));
        // RoundBetween wraps a value into one period: 370 in 360 gives 10, -370 in -360 gives -10,
        // and 90 stays 90.
        Assert.Equal(10f, MathUtil.RoundBetween(370f, 360f));
        Assert.Equal(-10f, MathUtil.RoundBetween(-370f, -360f));
        Assert.Equal(90f, MathUtil.RoundBetween(90f, 360f));
        // The default tolerance accepts a gap of 0.5, while a tolerance of 1 rejects a gap of 1.5.
        Assert.True(MathUtil.Approximately(1f, 1.5f));
        Assert.False(MathUtil.Approximately(1f, 2.5f, 1f));
        // Only x and z are compared: y 50 lies far outside the box yet counts as inside. x 1 sits
        // on the edge and counts as inside, while x 1.5 lies beyond it.
        Assert.True(PhysicsUtil.IsPointInBounds(new Bounds(Vector3.zero, new Vector3(2, 2, 2)), new Vector3(1, 50, -1)));
        Assert.False(PhysicsUtil.IsPointInBounds(new Bounds(Vector3.zero, new Vector3(2, 2, 2)), new Vector3(1.5f, 0, 0)));
    }

    [Fact]
    public void RandUtil_stays_within_its_ranges_max_excluded()
    {
        // 2000 draws from Next(3, 6) hit 3, 4 and 5 and nothing else, so the upper bound is
        // excluded.
        int[] values = Enumerable.Range(0, 2000).Select(i => RandUtil.Next(3, 6)).ToArray();
        Assert.Equal(new[] { 3, 4, 5 }, values.Distinct().OrderBy(v => v));
        Assert.All(Enumerable.Range(0, 500).Select(i => RandUtil.Next(4)), v => Assert.InRange(v, 0, 3));
        Assert.All(Enumerable.Range(0, 500).Select(i => RandUtil.Next()), v => Assert.True(v >= 0));
    }

    [Fact]
    public void BenchMark_runs_the_function_the_given_times_and_logs_the_cost()
    {
        int calls = 0;
        BenchMark.Test(25, () => calls++);
        Assert.Equal(25, calls);
        // The cost line contains " cost : " and ends with " ms.".
        Assert.Contains(logs, l => l.Contains(" cost : ") && l.EndsWith(" ms."));
    }

    [Fact]
    public void FileUtil_copies_and_reads_through_www_from_a_folder_or_the_package_and_deletes()
    {
        string dir = Path.Combine(Path.GetTempPath(), "deathmoto-files");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "a.txt"), "alpha");
        string apk = Path.Combine(dir, "game.apk");
        File.Delete(apk);
        using (ZipArchive zip = ZipFile.Open(apk, ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(zip.CreateEntry("assets/b.txt").Open())) w.Write("beta");
        string target = Path.Combine(Application.persistentDataPath, "a.txt");
        File.Delete(target);

        // With null content, CreateFile copies the named file from the given source folder into
        // persistentDataPath.
        FileUtil.CreateFile("a.txt", null, "file://" + dir + "/");
        Assert.Equal("alpha", File.ReadAllText(target));
        Assert.Equal("alpha", FileUtil.ReadFile("a.txt"));
        Assert.Equal("beta", FileUtil.ReadFile("b.txt", "jar:file://" + apk + "!/assets/"));
        FileUtil.DeleteFile("a.txt", Application.persistentDataPath + "/");
        Assert.False(File.Exists(target));
        // With content and no source, the content itself is written.
        FileUtil.CreateFile("a.txt", "gamma");
        Assert.Equal("gamma", File.ReadAllText(target));
        FileUtil.DeleteFile("a.txt");
        Assert.False(File.Exists(target));
        // A missing source creates no file, neither in the working folder nor in
        // persistentDataPath, and ReadFile gives null.
        FileUtil.CreateFile("missing.txt", null, "file://" + dir + "/");
        Assert.False(File.Exists("missing.txt"));
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "missing.txt")));
        Assert.Null(FileUtil.ReadFile("missing.txt", "file://" + dir + "/"));
        Assert.StartsWith("jar:file://", FileUtil.DEFAULT_PATH);
    }

    [Fact]
    public void HttpUtil_gets_and_posts_and_reports_errors()
    {
        string url = "http://127.0.0.1:" + LocalServer.Port;
        string got = null, posted = null, error = null;
        HttpUtil.GET(url + "/hello", r => got = r);
        // The echoed body shows the form fields in insertion order, joined as name=moto&score=42.
        HttpUtil.POST(url + "/echo", new Dictionary<string, string> { { "name", "moto" }, { "score", "42" } }, r => posted = r);
        // Only the error callback may run here; had the success one run, got would read "wrong".
        HttpUtil.GET(url + "/missing", r => got = "wrong", e => error = e);
        // All three requests are in flight at once, and Pump waits for the three callbacks.
        Pump(() => got != null && posted != null && error != null);
        Assert.Equal("hello GET", got);
        Assert.Equal("name=moto&score=42", posted);
        Assert.StartsWith("404", error);
    }

    [Fact]
    public void IPUtil_parses_the_ip_tracer_page_served_through_the_proxy()
    {
        // one request: each read of a value still unknown asks the page again
        Assert.Null(IPUtil.City);
        // The private field is read by reflection, so the wait does not go through the City
        // getter.
        Pump(() => typeof(IPUtil).GetField("city", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) != null);
        Assert.Equal("10.20.30.40", IPUtil.IP_Address);
        Assert.Equal("NO", IPUtil.CountryCode);
        Assert.Equal("Norway", IPUtil.Country);
        Assert.Equal("Oslo County", IPUtil.State);
        Assert.Equal("Oslo", IPUtil.City);
    }

    [Fact]
    public void NetUtil_checks_the_connection_with_a_ping_to_this_machine()
    {
        bool? result = null;
        NetUtil.checkConnection(ok => result = ok);
        // A ping may take longer, so the wait allows 600 frames.
        Pump(() => result != null, 600);
        Assert.True(result);
        // The outcome is also kept in the static isConnectOk.
        Assert.True(NetUtil.isConnectOk);
    }

    [Fact]
    public void TouchLine_draws_after_the_pointer_and_tells_a_closed_line_and_what_lies_inside_it()
    {
        Launch();
        Camera cam = Camera.main;
        // Converts a screen point to a world point on the main camera, at depth 0.
        Func<float, float, Vector3> world = (x, y) => cam.ScreenToWorldPoint(new Vector3(x, y, 0));
        TouchLine line = new TouchLine();
        line.InitTouchLine();
        // Six pointer positions trace a 200-pixel square, return to the start and go one side
        // further, which closes the line; six points give five segments.
        foreach (Vector3 p in new[] { new Vector3(100, 100), new Vector3(300, 100), new Vector3(300, 300), new Vector3(100, 300), new Vector3(100, 100), new Vector3(300, 100) })
        {
            Input.mousePosition = p;
            line.GenerateTouchLine();
        }
        Assert.Equal(5, line.lineRenderList.Count);
        Assert.True(line.IsLinesClosed());
        Assert.True(line.IsPointInPolygon(world(200, 200)));
        Assert.False(line.IsPointInPolygon(world(400, 200)));
        // A box centred at the square's middle fits, while the same box centred at screen x 290,
        // near the right side, does not.
        Assert.True(line.IsBoundsInPolygon(new Bounds(world(200, 200), new Vector3(50, 50, 0))));
        Assert.False(line.IsBoundsInPolygon(new Bounds(world(290, 200), new Vector3(50, 50, 0))));

        // An open path of three points, drawn once freehand and once straight, is never reported
        // as closed.
        foreach (bool straight in new[] { false, true })
        {
            TouchLine open = new TouchLine();
            open.InitTouchLine();
            open.SetStraightLine(straight);
            open.SetFirstTouchPoint(world(100, 100));
            foreach (Vector3 p in new[] { new Vector3(100, 100), new Vector3(300, 100), new Vector3(300, 300) })
            {
                Input.mousePosition = p;
                open.GenerateTouchLine();
                Host.Frames(1);
            }
            Assert.False(open.IsLinesClosed());
            // The last segment's parent holds one LineRenderer in straight mode and two in
            // freehand mode.
            Assert.Equal(straight ? 1 : 2, open.lineRenderList[open.lineRenderList.Count - 1].transform.parent.GetComponentsInChildren<LineRenderer>().Length);
        }

        List<Vector3> square = new List<Vector3> { new Vector3(0, 0), new Vector3(10, 0), new Vector3(10, 10), new Vector3(0, 10), new Vector3(0, 0) };
        // ShapeUtility takes the vertex list with the first point repeated at the end, plus the
        // count of distinct vertices, and returns 1 inside and 0 outside.
        Assert.Equal(1, ShapeUtility.IsPointInPolygon(new Vector3(5, 5), square, 4));
        Assert.Equal(0, ShapeUtility.IsPointInPolygon(new Vector3(15, 5), square, 4));
        // the first ray tried (at 1 rad) runs exactly through the triangle's top vertex
        Vector3 top = new Vector3(9999999f / 1048576, Mathf.Tan(1) * 9999999f / 1048576);
        List<Vector3> triangle = new List<Vector3> { new Vector3(-10, -10), new Vector3(20, -5), top, new Vector3(-10, -10) };
        // The origin is inside the triangle, so the ray through a vertex must still give 1.
        Assert.Equal(1, ShapeUtility.IsPointInPolygon(Vector3.zero, triangle, 3));
    }

    [Fact]
    public void Numeric_draws_a_number_from_the_digit_objects_left_to_right()
    {
        ItemList list = new GameObject("ItemList").AddComponent<ItemList>();
        // The ItemList supplies one gray digit object per digit, indexed 0 to 9.
        list.list_number_gray = Enumerable.Range(0, 10).Select(i => new GameObject("d" + i)).ToArray();
        Numeric numeric = new Numeric(NumericType.ITEM_NUMBER_GRAY);
        GameObject score = new GameObject("Score");
        // 305 becomes clones of d3, d0 and d5 under Score, most significant first, each one step
        // of its own x scale further right.
        numeric.DrawNumeric(305, score, NumericType.ITEM_NUMBER_GRAY);
        Transform[] digits = score.GetComponentsInChildren<Transform>().Where(t => t != score.transform).ToArray();
        Assert.Equal(new[] { "d3(Clone)", "d0(Clone)", "d5(Clone)" }, digits.Select(t => t.name));
        Assert.Equal(new[] { 0f, 1f, 2f }, digits.Select(t => t.localPosition.x / t.localScale.x));
    }

    [Fact]
    public void IceSlot_rolls_slows_and_stops_on_the_chosen_item_or_the_one_its_rates_pick()
    {
        IceSlot slot = new GameObject("Reel").AddComponent<IceSlot>();
        slot.Items = Enumerable.Range(0, 5).Select(i => { GameObject g = new GameObject("Item" + i); g.transform.parent = slot.transform; return g.transform; }).ToArray();
        slot.ItemHeight = 100;
        // Five items, each 100 high. All of the rate weight is on item 4, so a roll with chosen -1
        // stops there.
        slot.Rates = new[] { 0f, 0f, 0f, 0f, 1f };
        Host.Frames(1);
        foreach (int chosen in new[] { 0, 1, 2, 3, 4, -1 })
        {
            int done = 0;
            // The returned index is where the reel will stop, and the callback runs once when it
            // has stopped.
            int stop = slot.StartRoll(-1, () => done++, chosen);
            Host.Frames(30 * 10);
            Assert.Equal(1, done);
            Assert.Equal(chosen < 0 ? 4 : chosen, stop);
            // The stopped item rests at y 0, to three decimals.
            Assert.Equal(0f, slot.Items[stop].localPosition.y, 3);
        }
        IceSlot empty = new GameObject("EmptyReel").AddComponent<IceSlot>();
        empty.Items = new Transform[0];
        // With no items, a Reposition request is still cleared on the next frame.
        empty.Reposition = true;
        Host.Frames(1);
        Assert.False(empty.Reposition);
    }

    [Fact]
    public void IceScrollPanel_scrolls_the_ranks_with_momentum_and_springs_back_at_the_start()
    {
        for (int i = 0; i < 3; i++) LocalDB.addScore("P" + i, i, "00:01");
        Launch();
        Do("tap rank", "wait 0.5");
        Transform layer = GameObject.Find(MAIN + "RankDlg/DragPanel/ItemLayer").transform;
        float start = layer.position.y;
        // Dragging up by 150 moves the layer more than 100 up. After release it keeps rising from
        // momentum, then springs back to the start within two seconds.
        Do("drag DragPanel 150");
        float released = layer.position.y;
        Assert.True(released > start + 100);
        Do("wait 0.3");
        Assert.True(layer.position.y > released);
        Do("wait 2");
        Assert.Equal(start, layer.position.y, 2);
        // A drag the other way, past the start, also ends back at the start.
        Do("drag DragPanel -900", "wait 2");
        Assert.Equal(start, layer.position.y, 2);
    }

    [Fact]
    public void Effects_show_the_coin_effect_and_recover_it_into_the_pool_for_reuse()
    {
        Launch();
        Effects.Show(Effects.E_COIN, new Vector3(1, 2, 3), 5);
        GameObject effect = GameObject.Find("E_COIN(Clone)");
        Assert.Equal(new Vector3(1, 2, 3), effect.transform.position);
        // Within a second the effect deactivates and returns to the pool under the key E_COIN.
        Do("wait 1");
        Assert.False(effect.active);
        Assert.Contains(effect, SafeObjPool<GameObject>.GetPool(Effects.E_COIN));
        // The next Show takes the pooled object instead of creating another.
        Effects.Show(Effects.E_COIN, Vector3.zero);
        Assert.Same(effect, GameObject.Find("E_COIN(Clone)"));
    }
}
