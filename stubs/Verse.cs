// A stand-in for the RimWorld (Verse) members the mod calls: mods, translation, games, maps and
// saving. It is not the game; it does just enough for the mod's code to run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Verse
{
    public class ModContentPack
    {
        public ModContentPack(string rootDir)
        {
            RootDir = rootDir;
        }

        public string RootDir { get; }
    }

    /// <summary>
    /// A loaded mod; constructing one registers it and reads its Keyed strings, as the game does.
    /// </summary>
    public abstract class Mod
    {
        protected Mod(ModContentPack content)
        {
            Content = content;
            LoadedModManager.Register(this);
        }

        public ModContentPack Content { get; }
    }

    public static class LoadedModManager
    {
        private static readonly List<Mod> mods = new List<Mod>();

        public static IEnumerable<Mod> RunningMods => mods;

        public static T GetMod<T>() where T : Mod => mods.OfType<T>().FirstOrDefault();

        internal static void Register(Mod mod)
        {
            mods.Add(mod);
            Translator.LoadKeyed(Path.Combine(mod.Content.RootDir, "Languages", "English", "Keyed"));
        }
    }

    /// <summary>
    /// The types of the loaded mods and of the stand-in itself.
    /// </summary>
    public static class GenTypes
    {
        public static IEnumerable<Type> AllTypes =>
            LoadedModManager.RunningMods.Select(m => m.GetType().Assembly)
                .Concat(new[] { typeof(GenTypes).Assembly })
                .Distinct()
                .SelectMany(a => a.GetTypes());

        /// <summary>
        /// One instance of each concrete subclass of T, as the game makes components.
        /// </summary>
        internal static List<T> MakeAll<T>(object owner)
        {
            return AllTypes.Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                .Select(t => (T)Activator.CreateInstance(t, owner))
                .ToList();
        }
    }

    public static class Translator
    {
        private static readonly Dictionary<string, string> keyed = new Dictionary<string, string>();

        internal static void LoadKeyed(string folder)
        {
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
                foreach (XElement entry in XDocument.Load(file).Root.Elements())
                    keyed[entry.Name.LocalName] = entry.Value;
        }

        /// <summary>
        /// The key's text in the loaded Keyed files, else the key; arguments fill {0}, {1}...
        /// </summary>
        public static string Translate(this string key, params object[] args)
        {
            string text = keyed.TryGetValue(key, out string found) ? found : key;
            for (int i = 0; i < args.Length; i++)
                text = text.Replace("{" + i + "}", Convert.ToString(args[i], CultureInfo.InvariantCulture));
            return text;
        }
    }

    public static class GenText
    {
        public static string ToStringMass(this float mass) => mass.ToString("0.##", CultureInfo.InvariantCulture) + " kg";
    }

    public static class GenCollection
    {
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> values)
        {
            foreach (T value in values)
                set.Add(value);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartupAttribute : Attribute
    { }

    public enum ProgramState
    {
        Entry,
        Playing
    }

    public static class Current
    {
        public static Game Game;
        public static ProgramState ProgramState;
    }

    /// <summary>
    /// A game: its maps, its window stack, and one of each loaded GameComponent.
    /// </summary>
    public class Game
    {
        public readonly List<Map> Maps = new List<Map>();
        public readonly WindowStack windowStack = new WindowStack();
        public readonly List<GameComponent> components;

        public Game()
        {
            components = GenTypes.MakeAll<GameComponent>(this);
        }

        public T GetComponent<T>() where T : GameComponent => components.OfType<T>().FirstOrDefault();
    }

    public abstract class GameComponent : IExposable
    {
        public virtual void GameComponentOnGUI()
        { }

        public virtual void ExposeData()
        { }
    }

    /// <summary>
    /// A map on a world tile, with the things on it and one of each loaded MapComponent.
    /// </summary>
    public class Map
    {
        public int Tile;
        public bool IsPlayerHome;
        public readonly List<Thing> things = new List<Thing>();
        public readonly List<MapComponent> components;

        public Map(int tile, bool isPlayerHome)
        {
            Tile = tile;
            IsPlayerHome = isPlayerHome;
            components = GenTypes.MakeAll<MapComponent>(this);
        }

        public T GetComponent<T>() where T : MapComponent => components.OfType<T>().FirstOrDefault();
    }

    public abstract class MapComponent : IExposable
    {
        public Map map;

        protected MapComponent(Map map)
        {
            this.map = map;
        }

        public virtual void ExposeData()
        { }
    }

    public static class Find
    {
        /// <summary>
        /// Windows belong to the game here, so Find.WindowStack needs Current.Game to be set; in
        /// the game, the window stack belongs to the UI root and exists without a game.
        /// </summary>
        public static WindowStack WindowStack => Current.Game.windowStack;
        public static List<Map> Maps => Current.Game.Maps;
        /// <summary>
        /// Returns the first map in this stub, unlike the game, where Find.CurrentMap is the map
        /// the player is viewing.
        /// </summary>
        public static Map CurrentMap => Current.Game.Maps.FirstOrDefault();
    }

    public interface IExposable
    {
        void ExposeData();
    }

    public enum LoadSaveMode
    {
        Inactive,
        Saving,
        LoadingVars,
        PostLoadInit
    }

    public enum LookMode
    {
        Undefined,
        Value,
        Deep
    }

    /// <summary>
    /// Saves objects to XML and loads them back: LoadingVars reads the values, then PostLoadInit
    /// runs every loaded object's ExposeData once more.
    /// </summary>
    public static class Scribe
    {
        public static LoadSaveMode mode;
        internal static XElement node;

        public static XElement SaveToXml(IExposable saveable)
        {
            XElement root = new XElement("saveable");
            mode = LoadSaveMode.Saving;
            Expose(saveable, root);
            mode = LoadSaveMode.Inactive;
            return root;
        }

        public static void LoadFromXml(XElement saved, IExposable target)
        {
            mode = LoadSaveMode.LoadingVars;
            Expose(target, saved);
            mode = LoadSaveMode.PostLoadInit;
            Expose(target, saved);
            mode = LoadSaveMode.Inactive;
        }

        internal static void Expose(IExposable exposable, XElement at)
        {
            XElement outer = node;
            node = at;
            try
            {
                exposable.ExposeData();
            }
            finally
            {
                node = outer;
            }
        }

        internal static string ToText(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

        internal static T FromText<T>(string text)
        {
            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), text);
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public static class Scribe_Values
    {
        public static void Look<T>(ref T value, string label, T defaultValue = default(T))
        {
            // Writes every non-null value, defaults included, unlike the game's
            // Scribe_Values.Look, which skips a value equal to defaultValue unless forceSave is
            // set.
            if (Scribe.mode == LoadSaveMode.Saving && value != null)
            {
                Scribe.node.Add(new XElement(label, Scribe.ToText(value)));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement saved = Scribe.node.Element(label);
                value = saved == null ? defaultValue : Scribe.FromText<T>(saved.Value);
            }
        }
    }

    public static class Scribe_Collections
    {
        /// <summary>
        /// A list whose node is absent loads as null.
        /// </summary>
        public static void Look<T>(ref List<T> list, string label, LookMode lookMode = LookMode.Undefined)
        {
            switch (Scribe.mode)
            {
                case LoadSaveMode.Saving:
                    if (list == null)
                        return;
                    XElement saved = new XElement(label);
                    foreach (T item in list)
                    {
                        XElement li = new XElement("li");
                        if (lookMode == LookMode.Deep)
                        {
                            li.SetAttributeValue("Class", item.GetType().FullName);
                            Scribe.Expose((IExposable)item, li);
                        }
                        else
                        {
                            li.Value = Scribe.ToText(item);
                        }
                        saved.Add(li);
                    }
                    Scribe.node.Add(saved);
                    break;
                case LoadSaveMode.LoadingVars:
                    list = Scribe.node.Element(label)?.Elements("li").Select(li => lookMode == LookMode.Deep ? LoadDeep<T>(li) : Scribe.FromText<T>(li.Value)).ToList();
                    break;
                case LoadSaveMode.PostLoadInit:
                    if (list != null && lookMode == LookMode.Deep)
                        foreach (T item in list)
                            Scribe.Expose((IExposable)item, null);
                    break;
            }
        }

        private static T LoadDeep<T>(XElement li)
        {
            string className = li.Attribute("Class").Value;
            T item = (T)Activator.CreateInstance(GenTypes.AllTypes.First(t => t.FullName == className), true);
            Scribe.Expose((IExposable)item, li);
            return item;
        }
    }
}
