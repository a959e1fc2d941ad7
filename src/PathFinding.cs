/*
 * Finds a shortest four-way path between two cells of the ball board with A*, where empty cells
 * are walkable. FindPath builds a CNode grid in shared static fields, which CNode reads for its
 * neighbours and its estimate, so only one search can run at a time. The search moves nodes from
 * an open list to a closed list, then follows Parent links back from the end, and finally clears
 * the grid. Each step costs 10, and the estimate is Manhattan distance times 10.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TorveFen
{
    class CNode
    {
        public readonly int X;
        public readonly int Y;
        public CNode Parent;
        public bool Walkable;

        /// <summary>
        /// G is the cost from the start along Parent links and H is the estimate to EndNode; their
        /// sum F orders the open list.
        /// </summary>
        public int G;
        public int H;
        public int F
        {
            get
            {
                return G + H;
            }
        }

        public CNode(int x, int y, bool walkable)
        {
            this.X = x;
            this.Y = y;
            this.Walkable = walkable;
        }

        /// <summary>
        /// Requires Parent to be set; for example, a node three steps from the start gets G = 30.
        /// </summary>
        public void CalculateG()
        {
            G = Parent.G + 10;
        }

        public int CalculateGIfParentWere(CNode parent)
        {
            return parent.G + 10;
        }

        /// <summary>
        /// Manhattan distance scaled to the step cost: from (1,2) to (4,0) it gives (3 + 2) * 10 =
        /// 50. Requires PathFinding.EndNode to be set.
        /// </summary>
        public void CalculateH()
        {
            int dx = Math.Abs(PathFinding.EndNode.X - X);
            int dy = Math.Abs(PathFinding.EndNode.Y - Y);
            H = (dx + dy) * 10;
        }

        /// <summary>
        /// Neighbours come in right, bottom, left, top order, and sides beyond the grid edge are
        /// skipped; the caller checks walkability.
        /// </summary>
        public List<CNode> GetAdjacentNodes()
        {
            List<CNode> list = new List<CNode>();

            if (GetRightNode() != null)
                list.Add(GetRightNode());

            if (GetBottomNode() != null)
                list.Add(GetBottomNode());

            if (GetLeftNode() != null)
                list.Add(GetLeftNode());

            if (GetTopNode() != null)
                list.Add(GetTopNode());

            return list;
        }

        public CNode GetLeftNode()
        {
            if (X - 1 >= 0)
                return PathFinding.Grid[X - 1, Y];

            return null;
        }

        public CNode GetRightNode()
        {
            if (X + 1 <= PathFinding.Grid.GetUpperBound(0))
                return PathFinding.Grid[X + 1, Y];

            return null;
        }

        public CNode GetTopNode()
        {
            if (Y - 1 >= 0)
                return PathFinding.Grid[X, Y - 1];

            return null;
        }

        public CNode GetBottomNode()
        {
            if (Y + 1 <= PathFinding.Grid.GetUpperBound(1))
                return PathFinding.Grid[X, Y + 1];

            return null;
        }

        /// <summary>
        /// Orders by F ascending, so the cheapest estimated node sorts first.
        /// </summary>
        public static int Comparer(CNode node1, CNode node2)
        {
            return node1.F.CompareTo(node2.F);
        }
        
	}

    static class PathFinding
    {
        public static CNode[,] Grid;
        public static CNode StartNode;
        public static CNode EndNode;
        public static List<CNode> OpenList;
        public static List<CNode> ClosedList;

        public static List<Point> FindPath(CBall[,] Balls, Point startPoint, Point endPoint)
        {
            // The grid matches the ball array's size, and a cell is walkable only if it holds no
            // ball.
            Grid = new CNode[Balls.GetLength(0), Balls.GetLength(1)];

            for (int i = 0; i <= Grid.GetUpperBound(0); i++)
                for (int j = 0; j <= Grid.GetUpperBound(1); j++)
                    Grid[i, j] = new CNode(i, j, Balls[i, j] == null);

            // The start cell holds the ball being moved, so it is forced walkable. The end cell is
            // not, so a target that holds a ball yields null.
            Grid[startPoint.X, startPoint.Y].Walkable = true;

            StartNode = Grid[startPoint.X, startPoint.Y];
            EndNode = Grid[endPoint.X, endPoint.Y];

            OpenList = new List<CNode>();
            ClosedList = new List<CNode>();

            OpenList.Add(StartNode);

            do
            {
                // Sorting on each pass and taking the first element picks a node with the lowest
                // F.
                OpenList.Sort(new Comparison<CNode>(CNode.Comparer));

                CNode CurrentNode = OpenList.First();
                OpenList.Remove(CurrentNode);
                ClosedList.Add(CurrentNode);

                List<CNode> CurrentNodeAdjacentNodes = CurrentNode.GetAdjacentNodes();

                foreach (CNode AdjacentNode in CurrentNodeAdjacentNodes)
                {
                    if (AdjacentNode.Walkable == false) continue;

                    if (ClosedList.Contains(AdjacentNode) == true) continue;

                    if (OpenList.Contains(AdjacentNode) == false)
                    {
                        OpenList.Add(AdjacentNode);

                        AdjacentNode.Parent = CurrentNode;
                        AdjacentNode.CalculateG();
                        AdjacentNode.CalculateH();
                    }
                    else
                    {
                        // A node already in the open list is re-parented only if reaching it
                        // through CurrentNode is strictly cheaper.
                        int NewGValue = AdjacentNode.CalculateGIfParentWere(CurrentNode);

                        if (NewGValue < AdjacentNode.G)
                        {
                            AdjacentNode.Parent = CurrentNode;

                            AdjacentNode.CalculateG();
                        }
                    }
                }

            } while (ClosedList.Contains(EndNode) == false && OpenList.Count > 0);

            // Null means no route: the open list ran out before EndNode was closed.
            List<Point> PathNodes = null;

            // The points run from the first step after the start to the end cell, with the start
            // left out. When the start equals the end, the list is empty.
            if (ClosedList.Contains(EndNode))
            {
                PathNodes = new List<Point>();
                CNode node = EndNode;
                while (node != StartNode)
                {
                    PathNodes.Add(new Point(node.X, node.Y));
                    node = node.Parent;
                }
                PathNodes.Reverse();
            }

			// After each search every grid entry is set to null, so the nodes are not reused; the
			// next FindPath builds new ones.
			ClearGrid();

			return PathNodes;
        }

        static void ClearGrid()
        {
            for (int i = 0; i <= Grid.GetUpperBound(0); i++)
                for (int j = 0; j <= Grid.GetUpperBound(1); j++)
                {
                    Grid[i, j].Parent = null;
					Grid[i, j] = null;
                }
        }
    }
}
