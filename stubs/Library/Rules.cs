// A small working replacement of the rule and filter library, written from the mod's callers: the
// rules, their filter trees and the per-map rule store.
using System;
using System.Collections.Generic;
using System.Linq;
using RWASWidgets;
using UnityEngine;
using Verse;

namespace RWASFilterLib
{
    public interface IRule
    {
        bool Active { get; set; }
    }

    /// <summary>
    /// A labelled rule that can be switched off, with roots of filters.
    /// </summary>
    public abstract class BaseRule : IRule, IExposable
    {
        protected List<RuleRoot> Nodes_;
        protected bool Active_ = true;
        protected string RuleLabel = "";

        public bool Active { get => Active_; set => Active_ = value; }

        public List<RuleRoot> Nodes => Nodes_;

        public override string ToString() => RuleLabel;

        public abstract IRule DeepCopy();

        public virtual bool CheckEdit() => true;

        public virtual void ExposeData()
        {
            Scribe_Values.Look(ref RuleLabel, "Label", "");
            Scribe_Values.Look(ref Active_, "Active", true);
            Scribe_Collections.Look(ref Nodes_, "Nodes", LookMode.Deep);
        }

        /// <summary>
        /// Draws the label box on the left half of the top row.
        /// </summary>
        public virtual void DrawProperties(Rect inrect)
        {
            RuleLabel = ASWidgets.AlignedTextBox(new Rect(inrect.x, inrect.y, Mathf.Floor(inrect.width / 2), 30f), "RWAutoSell.RuleDesc".Translate(), RuleLabel);
        }
    }

    /// <summary>
    /// Filters and groups that must all match.
    /// </summary>
    public class RuleNode : IExposable
    {
        public List<FilterContainer> Filters = new List<FilterContainer>();
        public List<RuleNode> Groups = new List<RuleNode>();

        public bool Matches(Transferable t) => Filters.All(f => f.Check(t)) && Groups.All(g => g.Matches(t));

        /// <summary>
        /// Sorts the filters by label here and in every group below.
        /// </summary>
        public void SortFromRoot()
        {
            Filters.Sort((a, b) => string.CompareOrdinal(a.GetFilter.Label, b.GetFilter.Label));
            foreach (RuleNode group in Groups)
                group.SortFromRoot();
        }

        public RuleNode DeepCopy()
        {
            return new RuleNode
            {
                Filters = Filters.Select(f => f.DeepCopy()).ToList(),
                Groups = Groups.Select(g => g.DeepCopy()).ToList()
            };
        }

        public void ExposeData()
        {
            Scribe_Collections.Look(ref Filters, "Filters", LookMode.Deep);
            Scribe_Collections.Look(ref Groups, "Groups", LookMode.Deep);
            if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                Filters = Filters ?? new List<FilterContainer>();
                Groups = Groups ?? new List<RuleNode>();
            }
        }
    }

    /// <summary>
    /// A named top node of a rule's filter tree.
    /// </summary>
    public class RuleRoot : IExposable
    {
        public string Label;
        public RuleNode RootNode = new RuleNode();

        public RuleRoot(string label)
        {
            Label = label;
        }

        private RuleRoot()
        { }

        public RuleRoot DeepCopy() => new RuleRoot(Label) { RootNode = RootNode.DeepCopy() };

        public void ExposeData()
        {
            Scribe_Values.Look(ref Label, "Label");
            RootNode.ExposeData();
        }
    }

    /// <summary>
    /// One filter and the data it checks against.
    /// </summary>
    public class FilterContainer : IExposable
    {
        public List<string> FilterData = new List<string>();

        public FilterContainer(Type filterType)
        {
            GetFilter = (IBaseFilter)Activator.CreateInstance(filterType);
        }

        private FilterContainer()
        { }

        public IBaseFilter GetFilter { get; private set; }

        public bool HasFilter => GetFilter != null;

        public bool Check(Transferable t) => GetFilter.CheckItem(t, FilterData);

        public void RenderStart(Map map) => GetFilter.RenderStarted(FilterData, map);

        public void DrawWidget(Rect rect) => GetFilter.DrawWidget(rect, FilterData);

        public void RenderStop(Map map) => GetFilter.RenderStopped(FilterData, map);

        public FilterContainer DeepCopy() => new FilterContainer(GetFilter.GetType()) { FilterData = new List<string>(FilterData) };

        /// <summary>
        /// Saves the filter by its class name; loading makes a new filter of that name.
        /// </summary>
        public void ExposeData()
        {
            string name = GetFilter?.GetType().Name;
            Scribe_Values.Look(ref name, "Filter");
            Scribe_Collections.Look(ref FilterData, "Data", LookMode.Value);
            if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                GetFilter = ASLibMod.GetSingleton.GetFilter(name);
                FilterData = FilterData ?? new List<string>();
            }
        }
    }

    public interface IBaseFilter
    {
        Texture2D MiniGraphic { get; }
        string Label { get; }
        string[] Tags { get; }

        bool CheckItem(Transferable t, List<string> Data);
        void RenderStarted(List<string> Data, Map map);
        void RenderStopped(List<string> Data, Map map);
        void DrawWidget(Rect inrect, List<string> Data);
        List<string> DataFromTradeable(Transferable t);
        List<string> DataOptions(List<string> Data, Map map);
    }

    public class ASLibMod
    {
        public static ASLibMod GetSingleton { get; } = new ASLibMod();

        /// <summary>
        /// Set when the rule lists need redrawing.
        /// </summary>
        public static bool GuiRefresh;

        /// <summary>
        /// A new filter of that class name, or null when there is none.
        /// </summary>
        public IBaseFilter GetFilter(string name)
        {
            Type type = GenTypes.AllTypes.FirstOrDefault(t => t.Name == name && !t.IsAbstract && typeof(IBaseFilter).IsAssignableFrom(t));
            return type == null ? null : (IBaseFilter)Activator.CreateInstance(type);
        }
    }

    /// <summary>
    /// A map's saved rules, and the entries it offers in the options.
    /// </summary>
    public abstract class BaseRuledMapComp<T> : MapComponent where T : IRule
    {
        public List<T> Rules = new List<T>();

        protected BaseRuledMapComp(Map map) : base(map)
        { }

        public virtual int Priority => 0;

        public virtual string OptionName => null;

        public virtual Window OptionsWindow() => null;

        public virtual Window AdditionalWindow() => null;

        public virtual string AdditonalName => null;

        public virtual string TabName => null;

        public void Add(T rule) => Rules.Add(rule);

        public override void ExposeData()
        {
            Scribe_Collections.Look(ref Rules, "Rules", LookMode.Deep);
            if (Scribe.mode == LoadSaveMode.LoadingVars && Rules == null)
                Rules = new List<T>();
        }
    }

    /// <summary>
    /// Marks a rule field that is exported under SaveName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AutoSellExportableValueAttribute : Attribute
    {
        public string SaveName;
        public object DefaultValue;
    }
}
