using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the example host starts it, in a load context of its own so that every
/// test begins with fresh statics: the server stand-in, the scenes, "App" first, then typed commands.
/// </summary>
public sealed class GameSession : IDisposable
{
    sealed class Context : AssemblyLoadContext
    {
        public Context() : base(isCollectible: true) { }
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name is "Example" or "Assembly-CSharp" or "Stubs" && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }

    readonly Context context = new Context();
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly Type program;
    readonly object server;
    int read;
    public readonly string DataPath;

    public GameSession(string dataPath = null, string unionId = "test-user-1")
    {
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("game").FullName;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("STANDIN_UNIONID", unionId);
        Console.SetOut(output);
        program = context.LoadFromAssemblyName(new AssemblyName("Example")).GetType("Program");
        server = program.GetMethod("Boot").Invoke(null, null);
    }

    /// <summary>Runs typed commands and returns what they printed.</summary>
    public string Do(params string[] lines)
    {
        foreach (string line in lines) program.GetMethod("Execute").Invoke(null, new object[] { line });
        string all = output.ToString();
        string fresh = all.Substring(read);
        read = all.Length;
        return fresh;
    }

    public string Show() { return Do("show"); }

    /// <summary>A type of the game or its stand-ins, as loaded in this session.</summary>
    public Type Type(string name)
    {
        foreach (Assembly a in context.Assemblies)
            if (a.GetType(name) is Type t) return t;
        throw new ArgumentException(name);
    }

    /// <summary>The game's player data (Global.mPlayer).</summary>
    public Newtonsoft.Json.Linq.JObject Player => (Newtonsoft.Json.Linq.JObject)Static("Global", "mPlayer");

    public dynamic Static(string type, string member)
    {
        Type t = Type(type);
        const BindingFlags any = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        return t.GetField(member, any)?.GetValue(null) ?? t.GetProperty(member, any).GetValue(null);
    }

    public void SetStatic(string type, string member, object value) { Type(type).GetField(member).SetValue(null, value); }

    /// <summary>The server stand-in's player of this session.</summary>
    public dynamic ServerPlayer(string unionId = "test-user-1") { return server.GetType().GetMethod("Player").Invoke(server, new object[] { unionId }); }

    /// <summary>The server stand-in's settings, read when a player is first created.</summary>
    public dynamic ServerSettings => server.GetType().GetField("settings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(server);

    public void Dispose()
    {
        server.GetType().GetMethod("Stop").Invoke(server, null);
        Console.SetOut(console);
        context.Unload();
    }
}
