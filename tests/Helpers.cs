/*
 * Sets up tests on the game's static world: it seeds Random, starts a scene with an input Script,
 * and offers name lookups, prefab spawning, reflection reads of private fields and clip counts.
 * That shared state is why parallel test runs are turned off.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as the start joins it: play/'s scene builders and its input script.</summary>
static class G
{
    /// <summary>
    /// Created by Start; Do throws a NullReferenceException until Start has run.
    /// </summary>
    static Script script;
    public static StringWriter Out;

    public static void Start(string scene = "GameScene", int seed = 1)
    {
        Random.InitState(seed);
        Out = new StringWriter();
        Scenes.Start(scene);
        script = new Script(Out);
    }

    /// <summary>GameScene after its first frame, with the spawner stopped and its first enemy removed.</summary>
    public static void StartQuiet(int seed = 1)
    {
        Start("GameScene", seed);
        Do("wait 0.02");
        var spawner = Get<EnemySpawnManager>("EnemySpawnManager");
        spawner.Stop();
        spawner.KillAll();
        Do("wait 0.02");
        Host.ClipsPlayed.Clear();
    }

    public static void Do(params string[] lines)
    {
        foreach (var line in lines) script.Execute(line);
    }

    public static Player P => Player.Instance;
    public static GameManager GM => GameManager.Instance;
    /// <summary>
    /// The last active match wins; Get throws a NullReferenceException when nothing matches.
    /// </summary>
    public static GameObject Find(string name) => Host.Objects.LastOrDefault(o => o.name == name && o.activeInHierarchy);
    public static T Get<T>(string name) => Find(name).GetComponent<T>();
    public static List<GameObject> All(string name) => Host.Objects.Where(o => o.name == name && o.activeInHierarchy).ToList();

    public static T Spawn<T>(string prefab, float x, float y) where T : Component
        => Object.Instantiate(Host.Objects.First(o => o.name == prefab).GetComponent<T>(), new Vector3(x, y, 0), Quaternion.identity);

    public static T Field<T>(object target, string name)
    {
        // Walks up the base types because DeclaredOnly with NonPublic does not see private fields
        // declared on a base class; an unknown name throws ArgumentException.
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new System.ArgumentException(name);
    }

    public static float Health(Damagable d) => Field<float>(d, "healthPoints");

    public static T Mutator<T>() where T : MutatorBase
    {
        var manager = Get<MutatorCardsManager>("MutatorCards");
        // Single throws unless exactly one mutator of type T is in the two lists.
        return Field<List<MutatorBase>>(manager, "positiveMutators").Concat(Field<List<MutatorBase>>(manager, "negativeMutators")).OfType<T>().Single();
    }

    /// <summary>
    /// Matches by the sound name plus an underscore, so Explosion counts Explosion_1 and
    /// Explosion_2 but not ExplosionBig_1.
    /// </summary>
    public static int Clips(string sound) => Host.ClipsPlayed.Count(c => c.StartsWith(sound + "_"));
}
