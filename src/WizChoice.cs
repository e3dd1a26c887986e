using System;
using System.Collections.Generic;
using RWASFilterLib;
using UnityEngine;
using Verse;

namespace RWAutoCaravanEquip
{
    /// <summary>
    /// One choice of the rule wizard's tree, read from About/ASWizLayout.xml: its label, tooltip,
    /// filter and tags, and the choices below it.
    /// </summary>
    public class WizChoice
    {
        /// <summary>
        /// The filter container shown in the wizard's filter column, shared by every wizard.
        /// </summary>
        public static bool Rendering = false;
        public static FilterContainer RenderedContainer = null;

        public List<WizChoice> Choices = new List<WizChoice>();
        public WizChoice Parent = null;
        public string Filter = "";
        public int FilterRoot = 0;
        public FilterContainer FilterContainer = null;
        public List<string> FilterData = new List<string>();
        public string ToolTip = "";
        public string GenerationLabel = "";
        public Texture2D Texture = null;

        /// <summary>
        /// Tags, CacheTags and TagValue are read by the same index.
        /// </summary>
        public List<string> Tags = new List<string>();
        public List<string> CacheTags = new List<string>();
        public List<object> TagValue = new List<object>();

        public void UpdateChildren()
        {
            foreach (WizChoice child in Choices)
            {
                child.Parent = this;
                child.UpdateChildren();
            }
        }

        /// <summary>
        /// The tree's size in choice cells: x the most children of any choice, y the depth.
        /// </summary>
        public Vector2 MaxSize()
        {
            Vector2 size = new Vector2(Choices.Count, 1f);
            foreach (WizChoice child in Choices)
            {
                Vector2 below = child.MaxSize();
                size.x = Math.Max(size.x, below.x);
                size.y = Math.Max(size.y, below.y + 1f);
            }
            return size;
        }

        /// <summary>
        /// Draws this choice at pos and its children in a row below. A child clicked becomes
        /// current, and this choice clicked goes back to its parent; a new current choice with a
        /// filter has its container rendered in place of the last one.
        /// </summary>
        public void DrawRoot(Vector2 pos, ref WizChoice current, Map map)
        {
            WizChoice next = null;
            if (DrawButton(new Rect(pos.x, pos.y, 70f, 70f)))
            {
                next = Parent;
            }
            for (int i = 0; i < Choices.Count; i++)
            {
                Rect cell = new Rect(pos.x + (i - (Choices.Count - 1) / 2f) * 70f, pos.y + 70f, 70f, 70f);
                if (Choices[i].DrawButton(cell))
                {
                    next = Choices[i];
                }
            }

            if (next != null)
            {
                current = next;
                if (next.Filter != "")
                {
                    if (Rendering && RenderedContainer != null)
                    {
                        RenderedContainer.RenderStop(map);
                    }
                    next.FilterContainer.RenderStart(map);
                    RenderedContainer = next.FilterContainer;
                    Rendering = true;
                }
            }
        }

        private bool DrawButton(Rect rect)
        {
            bool clicked = Widgets.ButtonText(rect, GenerationLabel);
            if (Texture != null)
            {
                GUI.DrawTexture(rect.ContractedBy(4f), Texture);
            }
            TooltipHandler.TipRegion(rect, ToolTip);
            return clicked;
        }
    }
}
