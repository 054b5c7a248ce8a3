/*
 * Records map editor edits as pairs of undo and redo actions kept on two stacks. Each new edit
 * pushes its pair and drops all redo history. Undo takes the newest undo entry, runs its undo
 * action and moves it to the redo stack. Redo does the reverse, and Clear empties both stacks.
 */
using System;
using System.Collections.Generic;
using MapEditor;

namespace SkaterXL.Management
{
	public class MapEditorUndoSystem
	{
		private class Entry
		{
			public Action undo;
			public Action redo;
		}

		private readonly List<Entry> undoStack = new List<Entry>();
		private readonly List<Entry> redoStack = new List<Entry>();

		// An end node moved after it was added has been replaced in its slot, so undo removes that slot.
		public void OnAddedGrindSplineNode(GrindableEdgeNode node, int index, MapEditorSplineObject spline)
		{
			// Undo removes the node itself while the spline still holds it or the index is past
			// the end; otherwise it removes whatever node now sits at that index.
			Push(() => spline.RemoveNode(spline.nodes.Contains(node) || index >= spline.nodes.Count ? node : spline.nodes[index]), () => spline.AddNode(node, index));
		}

		private void Push(Action undo, Action redo)
		{
			undoStack.Add(new Entry() { undo = undo, redo = redo });
			redoStack.Clear();
		}

		public bool Undo()
		{
			return Move(undoStack, redoStack, e => e.undo());
		}

		public bool Redo()
		{
			return Move(redoStack, undoStack, e => e.redo());
		}

		public void Clear()
		{
			undoStack.Clear();
			redoStack.Clear();
		}

		private static bool Move(List<Entry> from, List<Entry> to, Action<Entry> run)
		{
			if (from.Count == 0)
			{
				return false;
			}
			// The same entry moves to the other stack after it runs, so undo and redo alternate on
			// it.
			Entry e = from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			run(e);
			to.Add(e);
			return true;
		}
	}
}
