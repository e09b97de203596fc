/*
 * Provides 2D geometry helpers on Vector3 that use only x and y. IsPointInPolygon casts a ray from
 * the point, changing its angle until the ray passes through no vertex and is parallel to no edge,
 * then counts the edges the ray crosses. An odd count means inside.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShapeUtility
{
	/// <summary>
	/// x coordinate of the far end of the test ray.
	/// </summary>
	const float inf = 9999999.0f;

	private static float pi = Mathf.Acos(-1);

	private static float DistanceTwoPoints(Vector3 p1, Vector3 p2)
	{
		// Ignores z, so points at different depths compare by their x and y only.
		return Mathf.Sqrt((p1.x - p2.x) * (p1.x - p2.x) + (p1.y - p2.y) * (p1.y - p2.y));
	}

	/// <summary>
	/// 判断线段p1p2与p3p4所在直线是否相交
	/// </summary>
	private static bool pall(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
	{
		// Returns true when the 2D cross product of the two directions is non-zero, meaning the
		// lines are not parallel.
		if (Mathf.Abs((p1.y - p2.y) * (p3.x - p4.x) - (p1.x - p2.x) * (p3.y - p4.y)) != 0)
			return true;
		else
			return false;
	}
	/// <summary>
	/// 判断p是否在p1,p2线段上
	/// </summary>
	private static bool IsPointOnSegment(Vector3 p, Vector3 p1, Vector3 p2)
	{
		float d1 = DistanceTwoPoints(p1, p);
		float d2 = DistanceTwoPoints(p, p2);
		float d3 = DistanceTwoPoints(p1, p2);
		// The cross product divided by the segment length is the point's distance from the line;
		// the two distance checks keep it between the endpoints.
		if (Mathf.Abs(multi(p, p2, p1)) / d3 < 0.000001f && d1 <= d3 && d2 <= d3)
			return true;
		else
			return false;
	}


	private static float max(float x, float y)
	{
		if (x > y)
			return x;
		else
			return y;
	}

	private static float min(float x, float y)
	{
		if (x < y)
			return x;
		else
			return y;
	}
	private static float multi(Vector3 p1, Vector3 p2, Vector3 p0)
	{
		// Cross product of p1-p0 and p2-p0; its sign tells on which side of the line through p0
		// and p1 the point p2 lies.
		return ((p1.x - p0.x) * (p2.y - p0.y) - (p2.x - p0.x) * (p1.y - p0.y));
	}

	private static bool isIntersected(Vector3 s1, Vector3 e1, Vector3 s2, Vector3 e2)
	{
		// First checks that the bounding boxes overlap, then that each segment's endpoints lie on
		// opposite sides of the other segment, or touch it.
		if ((max(s1.x, e1.x) >= min(s2.x, e2.x))
			&& (max(s2.x, e2.x) >= min(s1.x, e1.x))
			&& (max(s1.y, e1.y) >= min(s2.y, e2.y))
			&& (max(s2.y, e2.y) >= min(s1.y, e1.y))
			&& (multi(s2, e1, s1) * multi(e1, e2, s1) >= 0)
			&& (multi(s1, e2, s2) * multi(e2, e1, s2) >= 0))
			return true;
		return false;
	}
	/// <summary>
	/// 判断点p0是否在多边形p内
	/// </summary>
	/// <param name="p0">点</param>
	/// <param name="p">多边形点集合</param>
	/// <param name="n">多边形点个数</param>
	public static int IsPointInPolygon(Vector3 p0, List<Vector3> p, int n)
	{
		float angle;
		Vector3 temp = new Vector3(0, 0, 0);
		int i;
		// Starts at 1 radian and steps by 0.1 below pi/2; if no angle qualifies, the last ray
		// tried is used anyway.
		for (angle = 1; angle < pi / 2; angle += 0.1f)
		{
			float k = Mathf.Tan(angle);
			temp.x = inf;
			temp.y = p0.y + k * (temp.x - p0.x);
			int flag = 0;
			for (i = 0; i < n; i++)
				if (IsPointOnSegment(p[i], p0, temp))
				{
					flag = 1;
					break;
				}
			if (flag == 1)
				continue;
			for (i = 0; i < n; i++)
				if (!pall(p0, temp, p[i], p[i + 1])) //判断线段是否所在直线相交
				{
					flag = 1;
					break;
				}
			if (flag == 0)
				break;
		}
		int zjs = 0;
		for (i = 0; i < n; i++)
		{
			if (isIntersected(p0, temp, p[i], p[i + 1]))
			{
				zjs++;  //遇到交点记数加一
			}
		}
		// Example: a ray crossing 3 edges leaves the polygon once more than it enters, so the
		// point is inside.
		if (zjs % 2 == 0)//交点个数为偶数则点在多边形外部
		{
			return 0;
		}
		else//交点个数为奇数点在多边形内部
		{
			return 1;
		}
	}
}
