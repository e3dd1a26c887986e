// A small working replacement of the rule and filter library, written from the mod's callers: its
// list boxes, table layout and text boxes. They draw nothing and take the stand-in's scripted input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Verse;

namespace RWASWidgets
{
    /// <summary>
    /// A row of a list box.
    /// </summary>
    public class SelectedItem<T>
    {
        public T Item;
        public string label;
        public bool Selected;
    }

    public class GUIListEventArgs : EventArgs
    {
        public readonly int index;
        public readonly string label;

        public GUIListEventArgs(int index, string label)
        {
            this.index = index;
            this.label = label;
        }
    }

    public interface IGUIList<T> : IEnumerable<SelectedItem<T>>
    {
        SelectedItem<T> this[int index] { get; }

        void ChangeSelected(int index);
    }

    /// <summary>
    /// A list with at most one selected row; a left click selects a row.
    /// </summary>
    public class ASListBox<T> : IGUIList<T>
    {
        protected List<SelectedItem<T>> items = new List<SelectedItem<T>>();

        public ASListBox(float rowHeight, float gap, bool scrollable = false, bool showTooltips = false)
        { }

        public event Action<IGUIList<T>, GUIListEventArgs> OnClick;

        public SelectedItem<T> this[int index] => items[index];

        public T GetSelected => GetSelectedIndex == -1 ? default(T) : items[GetSelectedIndex].Item;

        public int GetSelectedIndex => items.FindIndex(i => i.Selected);

        public void Add(T item) => items.Add(new SelectedItem<T> { Item = item, label = item?.ToString() ?? "" });

        public void AddRange(IEnumerable<T> range)
        {
            foreach (T item in range)
                Add(item);
        }

        public void Clear() => items.Clear();

        public void Remove(T item)
        {
            int index = GetItemIndex(item);
            if (index != -1)
                items.RemoveAt(index);
        }

        public void RemoveAt(int index) => items.RemoveAt(index);

        public bool Contains(T item) => GetItemIndex(item) != -1;

        public int GetItemIndex(T item) => items.FindIndex(i => EqualityComparer<T>.Default.Equals(i.Item, item));

        /// <summary>
        /// Selects only that row; -1 clears the selection.
        /// </summary>
        public void ChangeSelected(int index)
        {
            for (int i = 0; i < items.Count; i++)
                items[i].Selected = i == index;
        }

        public IEnumerator<SelectedItem<T>> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Hands a click on a row's label to that row, then stops, as the list may have changed.
        /// </summary>
        public void DrawListBox(Rect rect)
        {
            List<SelectedItem<T>> rows = items.ToList();
            for (int i = 0; i < rows.Count; i++)
            {
                if (Root.TakeClick(rows[i].label))
                {
                    LeftClicked(i);
                    return;
                }
                if (Root.TakeClick(rows[i].label, true))
                {
                    RightClicked(i);
                    return;
                }
            }
        }

        protected virtual void LeftClicked(int index)
        {
            ChangeSelected(index);
            RaiseClick(index);
        }

        protected virtual void RightClicked(int index)
        { }

        protected void RaiseClick(int index) => OnClick?.Invoke(this, new GUIListEventArgs(index, items[index].label));
    }

    /// <summary>
    /// A list box whose right click can remove the row.
    /// </summary>
    public class ASChangeBox<T> : ASListBox<T>
    {
        private readonly bool removeOnRightClick;

        public ASChangeBox(float rowHeight, float gap, bool scrollable, bool removeOnRightClick, bool drawBackground, bool showTooltips)
            : base(rowHeight, gap, scrollable, showTooltips)
        {
            this.removeOnRightClick = removeOnRightClick;
        }

        /// <summary>
        /// Raised after a right click; the index is -1 when the row was removed.
        /// </summary>
        public event Action<IGUIList<T>, GUIListEventArgs> OnPostRightClick;

        protected override void RightClicked(int index)
        {
            string label = items[index].label;
            if (removeOnRightClick)
                items.RemoveAt(index);
            OnPostRightClick?.Invoke(this, new GUIListEventArgs(removeOnRightClick ? -1 : index, label));
        }
    }

    /// <summary>
    /// A list box whose left click toggles the row.
    /// </summary>
    public class ASMultiBox<T> : ASListBox<T>
    {
        public ASMultiBox(float rowHeight, float gap, bool scrollable, bool showTooltips)
            : base(rowHeight, gap, scrollable, showTooltips)
        { }

        public IEnumerable<T> GetSelectedItems => items.Where(i => i.Selected).Select(i => i.Item).ToList();

        protected override void LeftClicked(int index)
        {
            items[index].Selected = !items[index].Selected;
            RaiseClick(index);
        }
    }

    /// <summary>
    /// Two lists, selected and unselected; a clicked item moves to the other one.
    /// </summary>
    public class ASSplitBox<T>
    {
        private readonly ASMultiBox<T> selected;
        private readonly ASMultiBox<T> unselected;
        private readonly string selectedTitle;
        private readonly string unselectedTitle;

        public ASSplitBox(float rowHeight, float gap, bool scrollable, bool showTooltips, string selectedTitle, string unselectedTitle)
        {
            selected = new ASMultiBox<T>(rowHeight, gap, scrollable, showTooltips);
            unselected = new ASMultiBox<T>(rowHeight, gap, scrollable, showTooltips);
            this.selectedTitle = selectedTitle;
            this.unselectedTitle = unselectedTitle;
            selected.OnClick += (sender, e) => Move(selected, unselected, e.index, false);
            unselected.OnClick += (sender, e) => Move(unselected, selected, e.index, true);
        }

        /// <summary>
        /// Raised with the side an item moved to, and whether that is the selected side.
        /// </summary>
        public event Action<ASMultiBox<T>, bool> OnChange;

        public IEnumerable<T> GetSelectedItems => selected.Select(i => i.Item).ToList();

        public IEnumerable<T> GetUnSelectedItems => unselected.Select(i => i.Item).ToList();

        public void Add(T item) => unselected.Add(item);

        public void AddSelected(T item) => selected.Add(item);

        public void Clear()
        {
            selected.Clear();
            unselected.Clear();
        }

        public void DrawListBox(Rect rect)
        {
            Rect left = rect.LeftHalf();
            Rect right = rect.RightHalf();
            Widgets.Label(left.TopPartPixels(30f), selectedTitle);
            Widgets.Label(right.TopPartPixels(30f), unselectedTitle);
            selected.DrawListBox(left.BottomPartPixels(left.height - 30f));
            unselected.DrawListBox(right.BottomPartPixels(right.height - 30f));
        }

        private void Move(ASMultiBox<T> from, ASMultiBox<T> to, int index, bool toSelected)
        {
            to.Add(from[index].Item);
            from.RemoveAt(index);
            OnChange?.Invoke(to, toSelected);
        }
    }

    /// <summary>
    /// A grid of equal cells with gaps between them.
    /// </summary>
    public class ASTable
    {
        private readonly Vector2 position;
        private readonly Vector2 cellSize;
        private readonly float xGap;
        private readonly float yGap;

        /// <summary>
        /// Cells that fill the rect.
        /// </summary>
        public ASTable(Rect rect, int cols, int rows, float xGap, float yGap, bool fallBackSize = true)
            : this(rect.position, new Vector2((rect.width - xGap * (cols - 1)) / cols, (rect.height - yGap * (rows - 1)) / rows), cols, rows, xGap, yGap)
        { }

        public ASTable(Vector2 position, Vector2 cellSize, int cols, int rows, float xGap, float yGap)
        {
            this.position = position;
            this.cellSize = cellSize;
            this.xGap = xGap;
            this.yGap = yGap;
        }

        /// <summary>
        /// The cell, or the cells up to toCol and toRow inclusive; -1 spans no further.
        /// </summary>
        public Rect GetRectangle(int col, int row, int toCol = -1, int toRow = -1)
        {
            int cols = (toCol == -1 ? col : toCol) - col;
            int rows = (toRow == -1 ? row : toRow) - row;
            return new Rect(
                position.x + col * (cellSize.x + xGap),
                position.y + row * (cellSize.y + yGap),
                (cols + 1) * cellSize.x + cols * xGap,
                (rows + 1) * cellSize.y + rows * yGap);
        }

        public void SplitRectangle(Rect rect, float height, out Rect top, out Rect rest)
        {
            top = new Rect(rect.x, rect.y, rect.width, height);
            rest = new Rect(rect.x, rect.y + height, rect.width, rect.height - height);
        }
    }

    public static class ASWidgets
    {
        /// <summary>
        /// The text typed into the box of that label, else value.
        /// </summary>
        public static string AlignedTextBox(Rect rect, string label, string value)
            => Root.TakeText(label, out string text) ? text : value;

        /// <summary>
        /// Typing goes into buffer; text that parses sets value, held within minValue..maxValue.
        /// </summary>
        public static void AlignedTextBox(Rect rect, string label, ref int value, ref string buffer, int minValue = int.MinValue, int maxValue = int.MaxValue)
        {
            buffer = buffer ?? value.ToString(CultureInfo.InvariantCulture);
            if (Root.TakeText(label, out string text))
            {
                buffer = text;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed))
                    value = Math.Max(minValue, Math.Min(maxValue, parsed));
            }
        }

        public static void AlignedTextBox(Rect rect, string label, ref float value, ref string buffer, float minValue = float.MinValue, float maxValue = float.MaxValue)
        {
            buffer = buffer ?? value.ToString(CultureInfo.InvariantCulture);
            if (Root.TakeText(label, out string text))
            {
                buffer = text;
                if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float parsed))
                    value = Math.Max(minValue, Math.Min(maxValue, parsed));
            }
        }
    }
}
