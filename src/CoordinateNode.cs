/*
 * Stands for one grid cell (x, y) and holds the SortingGroup, sprites and animators under the
 * matching child of an isometric object. The three-argument constructor finds that child, gives it
 * a SortingGroup if it lacks one, orders its Front and Back sprites, and caches renderers and
 * animators. The two-argument constructor leaves the lists empty and sortingGroup null, so later
 * calls have no visible effect. Later calls tint every sprite, play animator states, switch a
 * shader outline, or set sorting order and layer. CoordinateNodeComparer treats nodes as equal by
 * coordinates alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

public class CoordinateNode
{
    public int x;
    public int y;

    public int spriteSortingOrder;

    public SortingGroup              sortingGroup = null;
    public List<SpriteRenderer> spriteList  = new List<SpriteRenderer>();
    public List<Animator>       animatorList = new List<Animator>();

    public CoordinateNode(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    public CoordinateNode(int _x, int _y, IsoTools.IsoObject isoObj)
    {
        x = _x;
        y = _y;

        // The child is found by name at any depth; cell (3,5) looks for a transform named "3,5".
        Transform trans = TransformFindChildExtension.FindChildRecursively(isoObj.transform, _x + "," + _y);
        if (trans != null)
        {
            sortingGroup = trans.GetComponent<SortingGroup>();
            if (sortingGroup == null)
            {
                sortingGroup = trans.gameObject.AddComponent<SortingGroup>();
            }

            spriteList = trans.GetComponentsInChildren<SpriteRenderer>().ToList();
            foreach (var spriteRenderer in spriteList)
            {
                // Front parts get order 2 and Back parts 0 within the group, so front draws over
                // back. A name containing both ends at 0 because the Back check runs second, and
                // other sprites keep their order.
                if (spriteRenderer.name.Contains("Front"))
                {
                    spriteRenderer.sortingOrder = 2;
                }

                if (spriteRenderer.name.Contains("Back"))
                {
                    spriteRenderer.sortingOrder = 0;
                }
            }

            animatorList = trans.GetComponentsInChildren<Animator>().ToList();
        }
    }

    public void SetSpriteSortingOrder
    (
        int spriteSortingOrder
    )
    {
        if (sortingGroup != null)
        {
            sortingGroup.sortingOrder = spriteSortingOrder;
        }

        // The value is stored even when there is no SortingGroup to apply it to.
        this.spriteSortingOrder = spriteSortingOrder;
    }

    public void SetSortingLayer
    (
        SortingLayerName sortingLayer
    )
    {
        if (sortingGroup != null)
        {
            // The enum member's name is used as the layer name, so each name must match a sorting
            // layer defined in the project.
            sortingGroup.sortingLayerName = sortingLayer.ToString();
        }
    }

    public void Preview()
    {
        foreach (var spriteRenderer in spriteList)
        {
            spriteRenderer.color = Color.green;
        }
    }

    public void Free()
    {
        foreach (var spriteRenderer in spriteList)
        {
            spriteRenderer.color = Color.white;
        }
    }

    public void Block()
    {
        foreach (var spriteRenderer in spriteList)
        {
            spriteRenderer.color = Color.red;
        }
    }

    public void SetAnimatiorState(AnimatorState state)
    {
        if (animatorList.Count > 0)
        {
            foreach (var anim in animatorList)
            {
                anim.Play(state.ToString());
            }
        }
    }

    public void SetAnimatiorState(string state)
    {
        if (animatorList.Count > 0)
        {
            foreach (var anim in animatorList)
            {
                anim.Play(state);
            }
        }
    }

    public void UpdateOutline
    (
        bool  outline,
        Color color
    )
    {
        foreach (SpriteRenderer spriteRenderer in spriteList)
        {
            // The existing block is read first so other per-renderer overrides survive, and a
            // property block changes these values without creating a material copy per renderer.
            MaterialPropertyBlock matPropBlock = new MaterialPropertyBlock();
            spriteRenderer.GetPropertyBlock(matPropBlock);
            matPropBlock.SetFloat("_Outline", outline ? 1f : 0f);
            matPropBlock.SetColor("_OutlineColor", color);
            spriteRenderer.SetPropertyBlock(matPropBlock);
        }
    }
}

public class CoordinateNodeComparer : IEqualityComparer<CoordinateNode>
{
    public bool Equals(CoordinateNode a, CoordinateNode b)
    {
        if (ReferenceEquals(a, b)) return true;
        if (a == null || b == null) return false;
        return a.x == b.x && a.y == b.y;
    }

    /// <summary>
    /// XOR makes (3,5) and (5,3) share hash 6, but Equals still tells them apart.
    /// </summary>
    public int GetHashCode(CoordinateNode obj) => obj.x.GetHashCode() ^ obj.y.GetHashCode();
}
