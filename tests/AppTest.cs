using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the app as on a new phone: the scripts' statics back to their first values,
/// an empty APP_DATA, no server (http_proxy on a closed port), and the host's first scene.
/// </summary>
public abstract class AppTest : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory("swapface-").FullName;

    protected AppTest(bool start = true)
    {
        foreach (var type in new[] { typeof(SwapFaces), typeof(Host), typeof(VoiceRepeater) }.SelectMany(a => a.Assembly.GetTypes()))
            if (!type.ContainsGenericParameters && !(type.Namespace ?? "").StartsWith("UnityEngine")) ResetStatics(type);
        Engine.Reset();
        Application.dataFolder = data;
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        if (start) Host.Start();
    }

    static void ResetStatics(Type type)
    {
        bool rerun = true;
        foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            if (f.IsLiteral) continue;
            if (!f.IsInitOnly) f.SetValue(null, null);
            else { rerun = false; f.FieldType.GetMethod("Clear", Type.EmptyTypes)?.Invoke(f.GetValue(null), null); }
        }
        if (!rerun || type.TypeInitializer == null) return;
        // Reflection's Invoke does not run a type initializer again; a call from a dynamic method does.
        var init = new DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
        var il = init.GetILGenerator();
        il.Emit(OpCodes.Call, type.TypeInitializer);
        il.Emit(OpCodes.Ret);
        init.Invoke(null, null);
    }

    protected static void Run(params string[] script)
    {
        foreach (var line in script) Host.Execute(line);
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    protected static GameObject Obj(string name) => Host.FindObject(name);

    /// <summary>A picture of w x h in one colour, with the given blocks (x, y from the top, w, h, colour) on it.</summary>
    protected static Texture2D Picture(int w, int h, Color32 ground, params (int x, int y, int w, int h, Color32 c)[] blocks)
    {
        var t = new Texture2D(w, h);
        var px = Enumerable.Repeat(ground, w * h).ToArray();
        foreach (var b in blocks)
            for (int y = b.y; y < b.y + b.h; y++) for (int x = b.x; x < b.x + b.w; x++) px[x + (h - 1 - y) * w] = b.c;
        t.SetPixels32(px);
        return t;
    }

    protected string Save(Texture2D t, string name)
    {
        var path = Path.Combine(data, name);
        File.WriteAllBytes(path, t.EncodeToPNG());
        return path;
    }

    protected static readonly Color32 Blue = new Color32(30, 60, 200, 255), Skin = new Color32(220, 170, 140, 255);

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(data, true); } catch (IOException) { }
    }
}
