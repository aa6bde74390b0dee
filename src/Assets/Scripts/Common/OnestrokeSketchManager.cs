/*
 * Finds a route that traces every line of a figure in one stroke. It picks a start point from the
 * count of points that GetOddPoints returns, then runs a depth-first search from that point.
 * GetRouteCount sets the target route length. GetRoute grows the route one point at a time, keeps
 * only steps that don't reuse a line more than its type allows, and gives null when no branch
 * reaches that length.
 */
using System.Collections.Generic;
using Main.Data;

namespace Main.Common
{
    public class OnestrokeSketchManager
    {
        /// <summary>
        /// ワンストローク・スケッチルートを取得する
        /// </summary>
        /// <param name="allPoints"></param>
        /// <returns></returns>
        public static List<PointInfo> GetOnestrokeSketchRoute(List<PointInfo> allPoints)
        {
            // Fewer than two points can't hold a line, so no route is returned.
            if (allPoints.Count < 2)
            {
                return null;
            }

            // 出口はどこか？
            var oddPoints = PointManager.GetOddPoints(allPoints);
            var head = allPoints[0];
            // Two odd points means the stroke starts at one of them. Zero means the first point is
            // kept as the start. Any other count has no one-stroke route, so null is returned.
            if (oddPoints.Count == 2)
            {
                head = oddPoints[0];
            }
            else if (oddPoints.Count != 0)
            {
                return null;
            }

            var allLines = PointManager.GetAllLines(allPoints);
            var routeCount = GetRouteCount(allLines);
            var route = new List<PointInfo>();
            route.Add(head);
            route = GetRoute(allPoints, allLines, routeCount, route);
            return route;
        }

        /// <summary>
        /// Number of points in a full route: one start point plus one step per line use, where a
        /// Twice line adds two. Example: three normal lines and one Twice line give 1 + 3 + 2 = 6.
        /// </summary>
        public static int GetRouteCount(List<LineInfo> allLines)
        {
            var length = 1;
            foreach (var line in allLines)
            {
                if (line.type == LineInfo.Type.Twice)
                {
                    length += 2;
                }
                else
                {
                    length += 1;
                }
            }
            return length;
        }

        private static List<PointInfo> GetRoute(List<PointInfo> allPoints, List<LineInfo> allLines, int routeCount, List<PointInfo> route)
        {
            var currentPoint = route[route.Count - 1];
            var candidates = new List<List<PointInfo>>();
            foreach (var line in currentPoint.lines)
            {
                if (line.type == LineInfo.Type.Closed) continue;
                // 次点が直前のpointだったらスキップ
                if (2 <= route.Count && line.endPosition == route[route.Count - 2].position)
                {
                    continue;
                }

                // 二度弾いている線に対して、三度弾こうとしたらスキップ
                var numberOfUse = 0;
                // Counts earlier traversals of this line in either direction, over every segment
                // except the newest one.
                for (var j = 0; j < route.Count - 2; j++)
                {
                    if (route[j].position == line.beginPosition && route[j + 1].position == line.endPosition)
                    {
                        numberOfUse++;
                    }
                    else if (route[j + 1].position == line.beginPosition && route[j].position == line.endPosition)
                    {
                        numberOfUse++;
                    }
                }

                if (line.type == LineInfo.Type.Twice)
                {
                    if (2 <= numberOfUse)
                    {
                        continue;
                    }
                }
                else
                {
                    if (0 < numberOfUse)
                    {
                        continue;
                    }
                }

                // The candidate is CopyPoints applied to the route, with the first point whose
                // position equals the line's end appended.
                var candidate = PointManager.CopyPoints(route);
                foreach (var point in allPoints)
                {
                    if (point.position == line.endPosition)
                    {
                        candidate.Add(point);
                        break;
                    }
                }
                candidates.Add(candidate);
            }

            // Depth-first: a candidate that already reaches routeCount is returned, otherwise the
            // search continues from it, and the first complete path found wins.
            foreach (var candidate in candidates)
            {
                if (routeCount == candidate.Count)
                {
                    return candidate;
                }

                var path = GetRoute(allPoints, allLines, routeCount, candidate);
                if (path == null)
                {
                    continue;
                }

                if (routeCount == path.Count)
                {
                    return path;
                }
            }

            // Null tells the caller this branch is a dead end, so it moves on to its next
            // candidate.
            return null;
        }
    }
}
