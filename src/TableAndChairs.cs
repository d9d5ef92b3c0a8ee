/*
 * A table-and-chairs decoration that finds chair, table and recipe-icon slots among its prefab's
 * cell children and offers them for seating and serving. SetPosition rebuilds those collections.
 * GetAvaiableChair and GetAvailableSitNode give seats and the tiles beside them, while GetTable
 * and GetAvailableServeNode give staff a table and a tile to serve from. SetRecipeSprite shows a
 * dish on the renderer keyed by a chair's local cell, and ResetTableAndChair frees every chair and
 * blanks every icon.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using SolneNo.UI_Page;

public class TableAndChairs : Decoration
{
    /// <summary>
    /// Recipe icon renderers keyed by their name with "Recipe_" removed; Staff looks them up by a
    /// chair's local "x,y".
    /// </summary>
    public Dictionary<string, SpriteRenderer> recipeDic = new Dictionary<string, SpriteRenderer>();

    private List<Chair> chairList = new List<Chair>();
    private List<Table> tableList = new List<Table>();

    public override void SetPosition(int newX, int newY, DecorationDirection newDirection)
    {
        base.SetPosition(newX, newY, newDirection);
        SetTableChairList();
    }

    private void SetTableChairList()
    {
        chairList.Clear();
        tableList.Clear();
        // recipeDic is cleared with the lists because Dictionary.Add throws on a key that already
        // exists.
        recipeDic.Clear();

        for (int x = 0; x < Mathf.RoundToInt(mainIsoObj.sizeX); x++)
        {
            for (int y = 0; y < Mathf.RoundToInt(mainIsoObj.sizeY); y++)
            {
                Transform t = mainIsoObj.transform.FindChildRecursively(x + "," + y);
                // Each child goes through all three name checks separately, so one child can count
                // as more than one kind.
                foreach (Transform child in t)
                {
                    // typeof(Chair).Name is "Chair", so any child name containing it counts, and
                    // the text after "Chair_" must parse as a DecorationDirection. The chair keeps
                    // the first SpriteRenderer below it and the cell transform.
                    if (child.name.Contains(typeof(Chair).Name))
                    {
                        string dir_str = child.name.Replace("Chair_", string.Empty);
                        SpriteRenderer spriteRenderer = child.GetComponentInChildren<SpriteRenderer>();
                        chairList.Add(new Chair(x, y, (DecorationDirection)Enum.Parse(typeof(DecorationDirection), dir_str), spriteRenderer, this, t));
                    }

                    if (child.name.Contains(typeof(Table).Name))
                    {
                        // Every SpriteRenderer under a table child becomes a recipe slot,
                        // including the child's own renderer. Two renderers with the same name
                        // make Add throw.
                        tableList.Add(new Table(x, y, this));
                        foreach (SpriteRenderer spriteRenderer in child.GetComponentsInChildren<SpriteRenderer>())
                        {
                            string spriteRendererKeyValue = spriteRenderer.name.Replace("Recipe_", string.Empty);
                            recipeDic.Add(spriteRendererKeyValue, spriteRenderer);
                        }
                    }

                    if (child.name.Contains("Recipe"))
                    {
                        foreach (SpriteRenderer spriteRenderer in child.GetComponentsInChildren<SpriteRenderer>())
                        {
                            string spriteRendererKeyValue = spriteRenderer.name.Replace("Recipe_", string.Empty);
                            recipeDic.Add(spriteRendererKeyValue, spriteRenderer);
                        }
                    }
                }
            }
        }
    }

    public Chair GetAvaiableChair()
    {
        // Returns the first free chair in scan order, or null.
        foreach (Chair chair in chairList)
        {
            if (chair.available)
            {
                return chair;
            }
        }
        return null;
    }

    public int ChairCount()
    {
        return chairList.Count;
    }

    public void ResetTableAndChair()
    {
        foreach (Chair chair in chairList)
        {
            chair.available = true;
        }
        // Clears every registered recipe sprite, including those found under tables.
        foreach (KeyValuePair<string, SpriteRenderer> renderer in recipeDic)
        {
            renderer.Value.sprite = null;
        }
    }

    public Table GetTable(int x, int y)
    {
        // Takes the grid node at (x, y) and returns the first table on one of its neighbour tiles;
        // a staff standing beside table cell (5,3) gets that table. If the node is missing or no
        // neighbour holds a table, it falls back to the first table, and returns null only when
        // there are no tables.
        Node node = mapController.GetGridMapNode(x, y);
        if (node != null)
        {
            List<Node> neighbourNodes = mapController.GetNeighboursNode(node);
            foreach (Node neighboursNode in neighbourNodes)
            {
                Table t = tableList.Find(t1 => { return t1.mapX == neighboursNode.x && t1.mapY == neighboursNode.y; });
                if (t != null)
                {
                    return t;
                }
            }
        }

        return tableList.Count > 0 ? tableList.First() : null;
    }

    public Node GetAvailableServeNode()
    {
        // Gathers the neighbours of every table, keeps the walkable ones and returns the first one
        // reachable from any supplier staff position, or null.
        List<Node> neighbourNodes = new List<Node>();

        foreach (Table table in tableList)
        {
            List<Node> l = mapController.GetNeighboursNode(new Node(table.mapX, table.mapY));
            neighbourNodes.AddRange(l);
        }

        List<Node> serveNodes = neighbourNodes.FindAll((node) =>
        {
            return node.walkable == true;
        });

        foreach(Node node in serveNodes)
        {
            foreach(StaffPosition supplierNode in mapController.supplierDecoration.GetStaffPositionList())
            {
                if (mapController.CheckCanWalk(new Node(supplierNode.mapX, supplierNode.mapY), node))
                {
                    return node;
                }
            }
        }

        return null;
    }

    // target = null find available seat; seat has value, find available node of target seat
    public Node GetAvailableSitNode(Chair target = null)
    {
        // With a target, only walkable neighbours of that chair that can be reached from the door
        // are tried. If none qualifies, the search goes on over every chair.
        if (target != null)
        {
            List<Node> neighbourNodes = mapController.GetNeighboursNode(new Node(target.mapX, target.mapY));
            List<Node> nodes = neighbourNodes.FindAll((node) =>
            {
                return node.walkable == true;
            });

            foreach (Node n in nodes)
            {
                if (mapController.CheckCanWalk(mapController.GetDoorNode(), n))
                {
                    return n;
                }
            }
        }

        // Fallback search: among the neighbours of all chairs in scan order, the first walkable
        // one reachable from the door.
        List<Node> chairNeighbourNodes = new List<Node>();

        foreach (Chair chair in chairList)
        {
            List<Node> l = mapController.GetNeighboursNode(new Node(chair.mapX, chair.mapY));
            chairNeighbourNodes.AddRange(l);
        }

        List<Node> serveChairNodes = chairNeighbourNodes.FindAll((node) =>
        {
            return node.walkable == true;
        });

        foreach (Node node in serveChairNodes)
        {
            if (mapController.CheckCanWalk(mapController.GetDoorNode(), node))
            {
                return node;
            }
        }

        return null;
    }

    public void SetRecipeSprite(string key, Sprite sprite)
    {
        // Unknown keys are ignored, so a chair without a matching Recipe_ renderer shows nothing.
        if (recipeDic.ContainsKey(key))
        {
            recipeDic[key].sprite = sprite;
        }
    }

    /// <summary>
    /// A table cell inside the decoration. mapX/mapY add the decoration's current position, so posX
    /// 10 and x 1 give 11.
    /// </summary>
    public class Table
    {
        public int x;
        public int y;
        public TableAndChairs tac;

        public Table()
        {

        }

        public Table(int _x, int _y, TableAndChairs _tac)
        {
            x = _x;
            y = _y;
            tac = _tac;
        }

        public int mapX
        {
            get
            {
                return tac.posX + x;
            }
        }

        public int mapY
        {
            get
            {
                return tac.posY + y;
            }
        }
    }

    /// <summary>
    /// A chair cell with its facing and free flag; map coordinates are worked out from the
    /// decoration's position, the same way as for Table.
    /// </summary>
    public class Chair
    {
        public int x;
        public int y;
        public bool available;
        public DecorationDirection direction;
        public TableAndChairs tac;
        public Transform t;
        private SpriteRenderer recipeSpriteRenderer;

        public Chair()
        {

        }

        public Chair(int _x, int _y, DecorationDirection _direction, SpriteRenderer spriteRenderer, TableAndChairs _tac, Transform _t)
        {
            x = _x;
            y = _y;
            direction = _direction;
            recipeSpriteRenderer = spriteRenderer;
            available = true;
            tac = _tac;
            t = _t;
        }

        public int mapX
        {
            get
            {
                return tac.posX + x;
            }
        }

        public int mapY
        {
            get
            {
                return tac.posY + y;
            }
        }
    }
}
