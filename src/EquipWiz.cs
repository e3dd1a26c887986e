/*
 * A modal wizard window that walks the player down a tree of choices built by
 * WizUtility.GetWizardTree and, once a choice with no further choices is reached, turns it into an
 * AERule on the map's AEMapComp. The constructor clears the static WizChoice render state, builds
 * the tree and sizes the window from the tree's largest extent. Each frame shows the joined
 * tooltips of the current path, lets a filter being rendered draw into the right-hand box, and
 * hands CurrentChoice to DrawRoot by reference so a click can move it. Close and Confirm both
 * clear the static render state, and Confirm first calls RenderStop on any container still
 * rendering.
 */
using System.Linq;
using RWASWidgets;
using UnityEngine;
using Verse;

namespace RWAutoCaravanEquip
{
    public class EquipWiz : Window
    {
        /// <summary>
        /// ChoiceTree stays the root node, while CurrentChoice is the node the player is on and is
        /// replaced through the ref argument of DrawRoot.
        /// </summary>
        private WizChoice ChoiceTree;
        private WizChoice CurrentChoice;
        private Map map;
        private AEMapComp comp;

        private Vector2 InnerSize;

        public override Vector2 InitialSize
        {
            get
            {
                return Size;
            }
        }

        /// <summary>
        /// The field initializer runs before the constructor body, which then overwrites Size with
        /// the computed window size that InitialSize returns.
        /// </summary>
        private Vector2 Size = new Vector2(600f, 600f);

        public EquipWiz(Map map)
        {
            // WizChoice.Rendering and RenderedContainer are static, so they persist between window
            // instances and are reset here before the new tree is shown.
            WizChoice.Rendering = false;
            WizChoice.RenderedContainer = null;

            this.map = map;
            comp = AEMapComp.GetSingleton(map);
            forcePause = true;
            absorbInputAroundWindow = true;

            ChoiceTree = WizUtility.GetWizardTree();
            CurrentChoice = ChoiceTree;

            //Set up window size.

            Vector2 v1 = CurrentChoice.MaxSize();
            // Worked example: MaxSize (4, 3) becomes (280, 210). ChoicesIndent stays 600 and
            // doubles to 1200, so x = 1480. y is raised to 600, and adding 175 gives 775. Both are
            // then clamped to the screen size.
            v1 *= 70f;
            float ChoicesIndent = 600f;

            if (v1.x > 600f)
                ChoicesIndent = v1.x;
            ChoicesIndent *= 2f;

            v1.x += (ChoicesIndent);
            if (v1.y < 600f)
                v1.y = 600f;
            v1.y += 175f;

            InnerSize = v1;

            //Take filter space out of inner size

            InnerSize.x -= ChoicesIndent;

            // The clamp applies only to the window size. InnerSize has already been taken from the
            // unclamped value.
            if (v1.x > UI.screenWidth)
                v1.x = UI.screenWidth;
            if (v1.y > UI.screenHeight)
                v1.y = UI.screenHeight;

            Size = v1;
        }

        public override void DoWindowContents(Rect inRect)
        {
            ASTable Table = new ASTable(inRect, 3, 12, 4f, 4f);

            //Draw the choices.

            Rect RootBox = Table.GetRectangle(0, 0, -1, 11);
            Rect FilterBox = Table.GetRectangle(2, 0, -1, 11);

            Widgets.DrawBox(RootBox);
            Widgets.DrawBox(FilterBox);

            Table.GetRectangle(1, 0, -1, 3);

            Widgets.Label(RootBox.ContractedBy(10f), WizUtility.GetConcatedToolTips(CurrentChoice));
            // The filter box is filled only while a choice has switched on the static render flag
            // and its container actually holds a filter.
            if (WizChoice.Rendering == true)
            {
                if (WizChoice.RenderedContainer != null)
                {
                    if (WizChoice.RenderedContainer.HasFilter)
                    {
                        WizChoice.RenderedContainer.DrawWidget(FilterBox);
                    }
                }
            }

            // A click inside DrawRoot can assign a child or parent to CurrentChoice. The new
            // node's tooltips and tags are drawn from the next frame on.
            CurrentChoice.DrawRoot(new Vector2(inRect.center.x - 35f, inRect.y), ref CurrentChoice, map);

            DrawTags(Table.GetRectangle(0, 5, -1, 11));

            ASTable BottomBar = new ASTable(new Rect(RootBox.xMax + 10, inRect.yMax - 50, RootBox.width - 20f, 40f), 2, 1, 4f, 0f);

            if (Widgets.ButtonText(BottomBar.GetRectangle(0, 0), "Close".Translate()))
            {
                WizChoice.Rendering = false;
                WizChoice.RenderedContainer = null;
                Close();
            }

            // Confirm is offered only at a leaf, since only a fully chosen path becomes a rule.
            if (CurrentChoice.Choices.Count() == 0)
            {
                if (Widgets.ButtonText(BottomBar.GetRectangle(1, 0), "Confirm".Translate()))
                {
                    if (WizChoice.Rendering)
                    {
                        if (WizChoice.RenderedContainer != null)
                        {
                            WizChoice.RenderedContainer.RenderStop(this.map);
                        }
                    }
                    WizChoice.Rendering = false;
                    WizChoice.RenderedContainer = null;

                    AEMapComp.GetSingleton(map).Add(new AERule(CurrentChoice));
                    RWASFilterLib.ASLibMod.GuiRefresh = true;
                    Close();
                }
            }
        }

        /// <summary>
        /// Draws one text box per tag of the current choice. Tags, CacheTags and TagValue are read
        /// at the same index, and GetChoices fills all three together. A "Quantity" tag holds an
        /// int and a "Weight" tag a float, each starting at zero when null. Any other tag draws
        /// nothing. The cache string keeps the text box's typed text between frames and is written
        /// back after each tag.
        /// </summary>
        private void DrawTags(Rect inRect)
        {
            if (CurrentChoice.Tags.Count() > 0)
            {
                ASTable Table = new ASTable(inRect.position, new Vector2(inRect.width - 20f, 30f), 1, CurrentChoice.Tags.Count(), 0f, 0f);

                for (int t = 0; t < CurrentChoice.Tags.Count(); t++)
                {
                    string tag = CurrentChoice.Tags[t];
                    string cache = CurrentChoice.CacheTags[t];

                    switch (tag)
                    {
                        case "Quantity":
                            if (CurrentChoice.TagValue[t] == null)
                                CurrentChoice.TagValue[t] = 0;
                            int quantity = (int)CurrentChoice.TagValue[t];
                            ASWidgets.AlignedTextBox(Table.GetRectangle(0, t), "RWAutoSell.Quantity".Translate(), ref quantity, ref cache, 0, int.MaxValue);
                            CurrentChoice.TagValue[t] = quantity;
                            break;
                        case "Weight":
                            if (CurrentChoice.TagValue[t] == null)
                                CurrentChoice.TagValue[t] = 0f;
                            float weight = (float)CurrentChoice.TagValue[t];
                            ASWidgets.AlignedTextBox(Table.GetRectangle(0, t), "RWAutoSell.MaxWeight".Translate(), ref weight, ref cache, 0, int.MaxValue);
                            CurrentChoice.TagValue[t] = weight;
                            break;
                    }
                    CurrentChoice.CacheTags[t] = cache;
                }
            }
        }
    }
}
