/*
 * Turns a chain of adjacent board tiles into a path of straight and arc nodes, and moves objects
 * along it. Convert fills the caller's list with straight runs joined by arcs wherever the step
 * direction changes, and the other methods only read that list. FollowPath and FollowPathNode
 * advance a point by a distance, carrying any leftover into later nodes. Follow advances by time
 * and speed along the current facing and turns that facing gradually toward each node's end. Both
 * report true once the path's end has been passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Tile = UnityEngine.Vector2Int;

public static class Pathing
{
	/// <summary>
	/// One piece of path from From to To; when Circular is set it is an arc around Center, with its
	/// radius taken as the distance from From or To to Center.
	/// </summary>
	public struct Node
	{
		public Vector3 From;
		public Vector3 To;
		public Vector3 Center;
		public bool Circular;

		public Node(Vector3 from, Vector3 to) {
			From = from;
			To = to;
			Center = Vector3.zero;
			Circular = false;
		}
		public Node(Vector3 from, Vector3 to, Vector3 center) {
			From = from;
			To = to;
			Center = center;
			Circular = true;
		}
	};

	static List<Node> _path = new List<Node>(32);

	enum Direction
	{
		X,
		Y,
		Diagonal,
		None
	};
	/// <summary>
	/// The asserts require neighbouring tiles, at most one apart on each axis; the result ignores
	/// sign, so (2,3) to (3,4) and (3,4) to (2,3) are both Diagonal.
	/// </summary>
	static Direction GetDirection(Tile from, Tile to)
	{
		Utils.Assert(Mathf.Abs(from.x - to.x) <= 1, null);
		Utils.Assert(Mathf.Abs(from.y - to.y) <= 1, null);
		if (from.x == to.x) {
			if (from.y == to.y) {
				return Direction.None;
			}
			return Direction.Y;
		}
		if (from.y == to.y) {
			return Direction.X;
		}
		return Direction.Diagonal;
	}

	/// <summary>
	/// A step along tile x shifts world z: with to.x greater than from.x, z drops by TileWidth/2,
	/// otherwise it rises by the same amount.
	/// </summary>
	static void AdjustVectorX(GameBoard board, ref Vector3 pos, Tile from, Tile to)
	{
		pos.z -= 0.5f * (to.x > from.x ? board.TileWidth : -board.TileWidth);
	}

	/// <summary>
	/// With to.y greater than from.y, x rises by TileHeight/2, otherwise it falls by the same
	/// amount.
	/// </summary>
	static void AdjustVectorY(GameBoard board, ref Vector3 pos, Tile from, Tile to)
	{
		pos.x -= 0.5f * (to.y > from.y ? -board.TileHeight : board.TileHeight);
	}

	static void AdjustVectorToEdge(GameBoard board, ref Vector3 pos, Tile from, Tile to, Direction dir)
	{
		switch (dir) {
		case Direction.X: {
			AdjustVectorX(board, ref pos, from, to);
			break;
		}
		case Direction.Y: {
			AdjustVectorY(board, ref pos, from, to);
			break;
		}
		case Direction.Diagonal: {
			AdjustVectorX(board, ref pos, from, to);
			AdjustVectorY(board, ref pos, from, to);
			break;
		}
		}
	}

	/// <summary>
	/// Fewer than two tiles leave path empty, and two tiles give one straight node between their
	/// centers. At a turn at tile T, the straight run ends at T's center shifted toward the
	/// previous tile, and an arc then runs to the next tile's center shifted toward T. The arc's
	/// Center takes both shifts.
	/// </summary>
	public static void Convert(GameBoard board, List<Tile> tiles, ref List<Node> path)
	{
		path.Clear();
		if (tiles.Count > 1) {
			Vector3 start = board.Tile2World(tiles[0].x, tiles[0].y);
			// Argument order does not matter here, since the direction carries no sign.
			Direction lastDir = GetDirection(tiles[1], tiles[0]);
			Tile lastTile = tiles[0];
			Tile tile = tiles[1];
			for (int i=2; i<tiles.Count; ++i) {
				Direction dir = GetDirection(tile, tiles[i]);
				if (dir != lastDir) {
					Vector3 V1 = board.Tile2World(tile.x, tile.y);
					AdjustVectorToEdge(board, ref V1, lastTile, tile, lastDir);
					path.Add(new Node(start, V1));
					Vector3 V2, center;
					center = V2 = board.Tile2World(tiles[i].x, tiles[i].y);
					AdjustVectorToEdge(board, ref V2, tile, tiles[i], dir);
					AdjustVectorToEdge(board, ref center, lastTile, tile, lastDir);
					AdjustVectorToEdge(board, ref center, tile, tiles[i], dir);
					path.Add(new Node(V1, V2, center));
					lastDir = dir;
					start = V2;
					// lastTile moves only at turns, but the edge shifts depend only on the step's
					// sign, which stays the same along a straight run.
					lastTile = tile;
				}
				tile = tiles[i];
			}
			Vector3 end = board.Tile2World(tile.x, tile.y);
			path.Add(new Node(start, end));
		}
	}

	public static Vector3 ClosestPointOnSegment(Vector3 pos, Node node)
	{
		// The point is projected onto the circle only when both dot products are positive;
		// otherwise an endpoint is returned: From when only dot0 is positive, To when only dot1
		// is, else the one with the larger dot product.
		if (node.Circular) {
			Vector3 diff0 = node.From - node.Center;
			Vector3 diff1 = node.To - node.Center;
			Vector3 diff = pos - node.Center;
			float dist = diff0.magnitude;
			float dot0 = Vector3.Dot(diff0, diff);
			float dot1 = Vector3.Dot(diff1, diff);
			if (dot0 > 0.0f) {
				// either endpoint
				if (dot1 > 0.0f) {
					// closest to circle
					return diff.normalized * dist + node.Center;
				}
				return node.From;
			}
			// either endpoint
			if (dot1 > 0.0f) {
				return node.To;
			}
			if (dot0 < dot1) {
				return node.To;
			}
			return node.From;
		}
		Vector3 dif = node.To - node.From;
		Vector3 diffPos = pos - node.From;
		// The projection is clamped to the segment, so on a segment of length 4 a projection of 5
		// returns To.
		float mag = dif.magnitude;
		Vector3 norm = dif / mag;
		float dotPos = Vector3.Dot(norm, diffPos);
		if (dotPos < 0.0f) {
			return node.From;
		}
		if (dotPos > mag) {
			return node.To;
		}
		return node.From + norm * dotPos;
	}

	/// <summary>
	/// Returns -1 for an empty path; on a tie the earlier node wins because the test is strict.
	/// </summary>
	public static int FindClosestPathNode(List<Node> path, Vector3 pos)
	{
		float closest = 1e30f;
		int closestIndex = -1;
		for (int i=0; i<path.Count; ++i) {
			Vector3 vec = ClosestPointOnSegment(pos, path[i]);
			float dist = Vector3.Distance(vec, pos);
			if (dist < closest) {
				closest = dist;
				closestIndex = i;
			}
		}
		return closestIndex;
	}

	/// <summary>
	/// When this node is shorter than distance, node advances and the leftover is spent from the
	/// next node's From. node is left at the piece holding newPos, and true is returned only when
	/// the last node is passed.
	/// </summary>
	static bool FollowPathNode(List<Node> path, ref int node, float distance, Vector3 posOnPath, out Vector3 newPos, out Vector3 facing)
	{
		if (path[node].Circular) {
			Vector3 diff = posOnPath - path[node].Center;
			Vector3 diff2 = path[node].To - path[node].Center;
			float dist = diff2.magnitude;
			// Arc length divided by radius gives radians, and RotateTowards takes radians.
			// Vector3.Angle returns degrees, so it is converted before the comparison and the
			// carried-over distance.
			float desiredRadians = distance / dist;
			float radians = Vector3.Angle(diff, diff2) * Mathf.Deg2Rad;
			if (desiredRadians <= radians) {
				Vector3 vector = Vector3.RotateTowards(diff, diff2, desiredRadians, 0.0f);
				newPos = vector + path[node].Center;
				// The sign of the xz cross product of the start and end radii gives the arc's
				// turning sense and picks which perpendicular of the radius is the facing.
				float cross = (path[node].From.x - path[node].Center.x) * (diff2.z) - (path[node].From.z - path[node].Center.z) * (diff2.x);
				facing = cross < 0.0f ? new Vector3(vector.z, 0.0f, -vector.x) : new Vector3(-vector.z, 0.0f, vector.x);
				return false;
			}
			if (node < path.Count - 1) {
				++node;
				return FollowPathNode(path, ref node, distance - radians * dist, path[node].From, out newPos, out facing);
			}
			//overshoot
			newPos = path[node].To;
			facing = new Vector3(1.0f, 0.0f, 0.0f);
			return true;
		}
		Vector3 direction = (path[node].To - path[node].From).normalized;
		Vector3 diffPos = path[node].To - posOnPath;
		float distPos = diffPos.magnitude;
		if (distance <= distPos) {
			newPos = posOnPath + direction * distance;
			facing = direction;
			return false;
		}
		if (node < path.Count - 1) {
			++node;
			return FollowPathNode(path, ref node, distance - distPos, path[node].From, out newPos, out facing);
		}
		//overshoot
		newPos = path[node].To;
		facing = direction;
		return true;
	}

	/// <summary>
	/// Steps speed*dt along the current facing rather than along the node, then turns toward the
	/// node's To at a limited rate: orientSpeed on node 0 and turnSpeed afterwards.
	/// </summary>
	public static bool Follow(List<Node> path, ref int node, float dt, float speed, float orientSpeed, float turnSpeed,
						ref Vector3 pos, ref Vector3 facing)
	{
		if (node < 0) {
			node = 0;
		}
		if (path.Count == 0) {
			// nowhere to go to
			return true;
		}
		if (node >= path.Count) {
			// overshoot
			pos = path[path.Count - 1].To;
			return true;
		}
		if (dt <= 0.0f) {
			// no time has passed
			return false;
		}
		float distance = speed * dt;
		Vector3 dest = pos + facing * distance;
		// Overshoot is judged by straight distance from the node's From, not by projection onto
		// the node.
		float toDest = Vector3.Distance(dest, path[node].From);
		Vector3 diff = path[node].To - path[node].From;
		float nodeDist = diff.magnitude;
		// The move passes the end of this node. The step stops at the node's end and the
		// remaining time is scaled to the unused share of the step and spent on the next node.
		// For example, 0.2 units left of a 0.5 step keeps 60% of dt.
		if (toDest > nodeDist) {
			// overshoot
			float toPos = Vector3.Distance(pos, path[node].From);
			float diffPos = nodeDist - toPos;
			if (diffPos > 0.0f && diffPos < distance) {
				dt *= 1.0f - diffPos / distance;
				dest = pos + facing * diffPos;
			} else {
				// When the end cannot be reached this way, the full step is kept and dt is zeroed,
				// so the recursive call only moves node on.
				dt = 0.0f;
			}
			pos = dest;
			++node;
			return Follow(path, ref node, dt, speed, orientSpeed, turnSpeed, ref pos, ref facing);
		}
		pos = dest;
		Vector3 newFacing = (path[node].To - pos).normalized;
		facing.Normalize();
		//adjust new orientation, but limit it per step to avoid instant turning
		//orientSpeed and turnSpeed are in radians per second, as RotateTowards takes them.
		float degrees = node == 0 ? orientSpeed * dt : turnSpeed * dt;
		facing = AdjustFacing(facing, newFacing, degrees);
		return false;
	}

	/// <summary>
	/// Snaps to desiredFacing once within the allowed turn, otherwise rotates part way; a
	/// maxMagnitudeDelta of 0 keeps currentFacing's length.
	/// </summary>
	public static Vector3 AdjustFacing(Vector3 currentFacing, Vector3 desiredFacing, float degrees)
	{
		if (Vector3.Angle(currentFacing, desiredFacing) <= degrees) {
			return desiredFacing;
		}
		return Vector3.RotateTowards(currentFacing, desiredFacing, degrees, 0.0f);
	}

	/// <summary>
	/// A negative node starts at the node nearest pos, and pos is then used as the on-path position
	/// without projecting it.
	/// </summary>
	public static bool FollowPath(List<Node> path, ref int node, float distance, Vector3 pos, out Vector3 newPos, out Vector3 facing)
	{
		if (node < 0) {
			node = FindClosestPathNode(path, pos);
		}
		return FollowPathNode(path, ref node, distance, pos, out newPos, out facing);
	}
}
