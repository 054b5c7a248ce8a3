// Stand-in for the outline package (EPOOutline): the outline pass and the list of renderers it outlines.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EPOOutline
{
    /// <summary>
    /// This stub's Outliner has an empty body, so it draws nothing, unlike the EPOOutline
    /// component, which renders outlines.
    /// </summary>
    public class Outliner : MonoBehaviour
    {
    }

    public class OutlineTarget
    {
        public OutlineTarget(Renderer renderer, int submesh)
        {
            this.renderer = renderer;
            SubmeshIndex = submesh;
        }

        public Renderer renderer { get; }
        public int SubmeshIndex { get; }
    }

    public class Outlinable : MonoBehaviour
    {
        public List<OutlineTarget> OutlineTargets { get; } = new List<OutlineTarget>();
        public OutlineProperties OutlineParameters { get; } = new OutlineProperties();

        public class OutlineProperties
        {
            public Color Color { get; set; }
        }

        public bool TryAddTarget(OutlineTarget target)
        {
            if (OutlineTargets.Any(t => t.renderer == target.renderer && t.SubmeshIndex == target.SubmeshIndex))
            {
                return false;
            }
            OutlineTargets.Add(target);
            return true;
        }

        public void RemoveAll() => OutlineTargets.Clear();

        public void RemoveTargetsChildOf(GameObject parent)
        {
            OutlineTargets.RemoveAll(t => t.renderer == null || t.renderer.transform.IsChildOf(parent.transform));
        }

        public void RemoveTargetsNotChildOf(GameObject parent) => RemoveTargetsNotChildOf(new[] { parent });

        public void RemoveTargetsNotChildOf(IEnumerable<GameObject> parents)
        {
            List<GameObject> keep = parents.ToList();
            OutlineTargets.RemoveAll(t => t.renderer == null || !keep.Any(p => p != null && t.renderer.transform.IsChildOf(p.transform)));
        }
    }
}
