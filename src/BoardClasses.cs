/*
 * Small value types and a pooled class used when planning board movement and attacks. An
 * AttackTile holds a target cell plus the candidate standing positions from which it can be
 * reached, each a MoveTile with its movement cost. Its selection methods choose one candidate by
 * lowest cost or by closeness to a history of visited tiles. Instances are pooled through
 * GeneralPool, whose callback empties the candidate list.
 */
using UnityEngine;
using System.Collections.Generic;
using JetBrains.Annotations;
using Tile = UnityEngine.Vector2Int;

public struct MoveTile
{
    public int x;
    public int y;
    public int cost;

    public MoveTile(int x_, int y_, int cost_)
    {
        x = x_;
        y = y_;
        cost = cost_;
    }

    /// <summary>
    /// Coordinates -1,-1 act as a sentinel for no tile.
    /// </summary>
    public static MoveTile Invalid = new MoveTile(-1, -1, 0);
}

public class AttackTile
{
    public static GeneralPool<AttackTile> Pool = new GeneralPool<AttackTile>(t => t.pos.Clear(), 32);

    public int x;
    public int y;
    public List<MoveTile> pos = new List<MoveTile>(16);

    /// <summary>
    /// Clearing first lets a reused pooled instance start with only the given position.
    /// </summary>
    public void Set(int x_, int y_, int posX, int posY, int movementCost)
    {
        x = x_;
        y = y_;
        pos.Clear();
        Add(posX, posY, movementCost);
    }

    /// <summary>
    /// Duplicates by coordinate are dropped and keep the first cost, so adding (2,3) at cost 5 and
    /// then at cost 2 leaves cost 5.
    /// </summary>
    public void Add(int posX, int posY, int movementCost)
    {
        if (!Contains(posX, posY))
        {
            pos.Add(new MoveTile(posX, posY, movementCost));
        }
    }

    /// <summary>
    /// The weights are ignored; the result equals FindClosest.
    /// </summary>
    public MoveTile FindBest(Dictionary<string, float> weights)
    {
        return FindClosest();
    }

    public bool Contains(int x, int y)
    {
        return pos.FindIndex(t => t.x == x && t.y == y) >= 0;
    }

    /// <summary>
    /// Ties keep the earliest entry; an empty list returns (0,0,0), not Invalid.
    /// </summary>
    public MoveTile FindClosest()
    {
        int cost = 9999999;
        int best = -1;
        for (int i = 0; i < pos.Count; i++)
        {
            if (pos[i].cost < cost)
            {
                best = i;
                cost = pos[i].cost;
            }
        }

        if (best < 0)
        {
            return new MoveTile(0, 0, 0);
        }

        return pos[best];
    }

    /// <summary>
    /// Walks history from newest to oldest, taking the cheapest candidate among the recent run of
    /// history tiles that are candidates, and stops at the first non-candidate after a match; costs
    /// of 1000 or more are never taken.
    /// </summary>
    public MoveTile FindInHistory(List<Tile> history)
    {
        int lowestCost = 1000;
        int best = -1;

        for (int i = history.Count - 1; i >= 0; i--)
        {
            int index = pos.FindIndex(t => t.x == history[i].x && t.y == history[i].y);
            if (index >= 0)
            {
                int cost = pos[index].cost;
                if (cost < lowestCost)
                {
                    lowestCost = cost;
                    best = index;
                }
            }
            else if (best >= 0)
            {
                break;
            }
        }

        if (best >= 0)
        {
            return pos[best];
        }

        // Otherwise picks the candidate nearest by Manhattan distance to any history tile, e.g.
        // candidate (3,4) and history (1,1) are 5 apart.
        for (int i = 0; i < pos.Count; i++)
        {
            int lowestDist = 1000;
            for (int j = 0; j < history.Count; j++)
            {
                int dist = Mathf.Abs(pos[i].x - history[j].x) + Mathf.Abs(pos[i].y - history[j].y);
                if (dist < lowestDist)
                {
                    lowestDist = dist;
                }
            }

            if (lowestDist < lowestCost)
            {
                lowestCost = lowestDist;
                best = i;
            }
        }

        if (best >= 0)
        {
            return pos[best];
        }


        // Reached when there are no candidates, the history is empty, or every distance is 1000 or
        // more.
        return FindClosest();
    }
}

public struct RGBA
{
    public float r;
    public float g;
    public float b;
    public float a;

    /// <summary>
    /// Alpha defaults to 1, fully opaque.
    /// </summary>
    public RGBA(float r_, float g_, float b_, float a_ = 1)
    {
        r = r_;
        g = g_;
        b = b_;
        a = a_;
    }
}
