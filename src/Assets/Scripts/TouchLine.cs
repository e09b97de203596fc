/*
 * Draws a finger or mouse stroke as LineRenderer segments and records its points in world and
 * screen space. InitTouchLine must run first. GenerateTouchLine is then called as the pointer
 * moves; it adds one segment per move, or in straight mode replaces everything with one segment
 * from the first touch point. The recorded screen points serve as the polygon for the containment
 * tests. DestroyLineObjs and ReleaseLineParams reset the stroke.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchLine
{
		/// <summary>
		/// Numbers the segment object names; it is never reset.
		/// </summary>
		private int lineSegIdx;

		/// <summary>
		/// Sentinel z value in lastPoint meaning no previous point has been recorded.
		/// </summary>
		private const float initPos = -100.0f;

		private float lineWidth = 0.03f;

		private Vector3 lastPoint = new Vector3 (0.0f, 0.0f, initPos);

		private List<Vector3> linePoints;

		/// <summary>
		/// Screen-space copies of linePoints, used as the polygon vertices for the containment
		/// tests.
		/// </summary>
		private List<Vector3> screenPoints;

		public List<LineRenderer> lineRenderList;

		private Vector3 curPoint;

		private Vector3 initPoint;

		private bool isStraightLine;

		/// <summary>
		/// Segment prefab loaded from Resources; each segment is an instance of it.
		/// </summary>
		private GameObject lineOrigObj;

		private GameObject lineParentObj;

		public void InitTouchLine ()
		{
		
				linePoints = new List<Vector3> ();
		
				screenPoints = new List<Vector3> ();
		
				lineRenderList = new List<LineRenderer> ();
		
				// Every segment is parented here, so DestroyLineObjs can find and remove them all.
				lineParentObj = new GameObject ("lineParent");
		
				lineOrigObj = Resources.Load ("TouchLine/LineSegObj") as GameObject;
		}

		public void SetStraightLine (bool isStraight)
		{
				isStraightLine = isStraight;
		}

		public void SetFirstTouchPoint (Vector3 _vec)
		{
		
				initPoint = _vec;
		}

		//---------------------------------------------------------

		public void GenerateLineSegment (Vector3 start, Vector3 end, bool destroyObj)
		{
		
				// Straight mode passes true so the previous segment is removed and only one
				// segment remains.
				if (destroyObj) {
			
						DestroyLineObjs ();
			
				}
			
				GameObject newLineSegObj = GameObject.Instantiate (lineOrigObj) as GameObject;
			
				newLineSegObj.name = "LineSeg" + lineSegIdx;
			
				newLineSegObj.transform.parent = lineParentObj.transform;
			
				newLineSegObj.transform.rotation = lineParentObj.transform.rotation;

				LineRenderer lineRender = newLineSegObj.GetComponent<LineRenderer> ();

				lineRender.SetVertexCount (2);
			
				lineRender.SetWidth (lineWidth, lineWidth);
			
				lineRender.SetPosition (0, start);
			
				lineRender.SetPosition (1, end);

				// Positions are interpreted relative to the segment's own transform, which sits
				// under lineParent with its rotation.
				lineRender.useWorldSpace = false;
			
				lineSegIdx ++;
			
				lineRenderList.Add (lineRender);
		
		}


		public void GenerateTouchLine ()
		{
		
				curPoint = GetScreenToWorldPoint ();
				// On the first call after a reset only lastPoint is set, so no segment is drawn
				// yet.
				if (lastPoint.z != initPos) {
			
						float dis = Vector3.Distance (lastPoint, curPoint);
			
						// Moves of 0.01 or less return early without updating lastPoint, so small
						// moves add up until they pass the threshold.
						if (dis > 0.01) {
				
								if (!isStraightLine) {
					
										GenerateLineSegment (lastPoint, curPoint, isStraightLine);
					
								}
				
								linePoints.Add (curPoint);
				
								screenPoints.Add (GetScreenPoint (curPoint));
				
						} else {
				
								return;
				
						}
			
				}
		
				// Redraws one segment from the first touch point to the newest recorded point,
				// replacing the earlier one.
				if (isStraightLine && linePoints.Count != 0) {
					
						int idx = linePoints.Count;

						GenerateLineSegment (initPoint, linePoints [idx - 1], isStraightLine);
			
				}
		
				lastPoint = curPoint;
		
		}

		public Vector3 GetScreenToWorldPoint ()
		{
		
				// Uses the camera's own z position as the depth argument of ScreenToWorldPoint.
				Vector3 screenToWorldPoint = Camera.main.ScreenToWorldPoint (
						new Vector3 (
								Input.mousePosition.x, 
								Input.mousePosition.y, 
								Camera.main.transform.position.z));
			
				return screenToWorldPoint;
		
		}

		public Vector3 GetPhyWorldPoint ()
		{
		
				Vector3 phyWorldPoint = Vector3.zero;
			
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			
				RaycastHit hit = new RaycastHit ();
			
				// Returns Vector3.zero when nothing is hit within 10000 units.
				if (Physics.Raycast (ray, out hit, 10000)) {
			
						phyWorldPoint = hit.point;
			
				}
				
				return phyWorldPoint;
		
		}


		public static Vector3 GetScreenPoint (Vector3 worldPoint)
		{
		
				Vector3 screenPoint = Camera.main.WorldToScreenPoint (worldPoint);
			
				return screenPoint;
		
		}

		public bool IsPointInBounds (Bounds _bounds, Vector3 _point)
		{
		
				bool isInBounds = false;
			
				Vector3 min = _bounds.min;
			
				Vector3 max = _bounds.max;
			
				Debug.Log ("world_boundMin=" + _bounds.min + " world_boundMax=" + _bounds.max + "_point==" + _point);
			
				// Tests only x and z, so the point's height does not matter.
				if (_point.x >= min.x && _point.x <= max.x && _point.z >= min.z && _point.z <= max.z) {
			
						isInBounds = true;
			
				}
				
				return isInBounds;
		
		}

		public bool IsPointInRect (Rect _rect, Vector3 _point)
		{
		
				// The edges count as inside.
				if (_point.x >= _rect.xMin && _point.x <= _rect.xMax && _point.y >= _rect.yMin && _point.y <= _rect.yMax) {
			
						return true;
			
				} else {
			
						return false;
			
				}
		
		}

		public bool IsLinesClosed ()
		{
		
				bool isClosed = false;
			
				for (int i = 0; i < lineRenderList.Count; i ++) {
			
						Bounds tempBoundsi = lineRenderList [i].GetComponent<Renderer> ().bounds;
			
						// Shrinking to 90% around the center reduces hits between consecutive
						// segments that only meet at a shared endpoint.
						tempBoundsi.size *= 0.9f;
			
						// j stops at 1, so segment 0 is tested only as the shrunk box i.
						for (int j = lineRenderList.Count - 1; j > 0; j --) {
				
								Bounds tempBoundsj = lineRenderList [j].GetComponent<Renderer> ().bounds;
				
								if (tempBoundsi.Intersects (tempBoundsj) && i != j) {
					
										Debug.Log ("find the lines closed111");
					
										isClosed = true;
					
										break;
					
								}
				
						}
			
						if (isClosed) {
				
								Debug.Log ("find the lines closed222");
				
								break;
				
						}
			
				}
			
				return isClosed;
		
		}



		public bool IsBoundsInPolygon (Bounds _bounds)
		{
		
				bool isInPolygon = false;
			
				Vector3 minPoint = GetScreenPoint (_bounds.min);

				Vector3 maxPoint = GetScreenPoint (_bounds.max);

				Vector3 centerPoint = GetScreenPoint (_bounds.center);

				// The min corner, max corner and center, in screen space, must all be inside;
				// Count - 1 as n makes the edges run between consecutive recorded points.
				if (ShapeUtility.IsPointInPolygon (minPoint, screenPoints, screenPoints.Count - 1) != 0
						&& ShapeUtility.IsPointInPolygon (maxPoint, screenPoints, screenPoints.Count - 1) != 0
						&& ShapeUtility.IsPointInPolygon (centerPoint, screenPoints, screenPoints.Count - 1) != 0) {
			
						isInPolygon = true;
			
				}
			
				return isInPolygon;
		
		}

		public bool IsPointInPolygon (Vector3 _point)
		{
		
				bool isInPolygon = false;
			
				Vector3 point = GetScreenPoint (_point);

				if (ShapeUtility.IsPointInPolygon (point, screenPoints, screenPoints.Count - 1) != 0) {
			
						isInPolygon = true;
			
				}
				
				return isInPolygon;	
		
		}

		public void DestroyLineObjs ()
		{

				// Resetting the sentinel makes the next GenerateTouchLine start a new stroke
				// without joining it to the old one.
				lastPoint.z = initPos;


				foreach (Transform iter in lineParentObj.transform) {
			
						GameObject obj = iter.gameObject;
			
						MonoBehaviour.Destroy (obj.GetComponent<LineRenderer> ());
			
						// Destroy takes effect at the end of the frame, so the children are still
						// present while this loop enumerates them.
						MonoBehaviour.Destroy (obj);
			
				}

				lineRenderList.Clear ();
			

		}

		public void ReleaseLineParams (bool clearPolygon)
		{
		
				linePoints.Clear ();
			
				lineRenderList.Clear ();
			
				// Passing false keeps the screen points, so polygon tests keep working after the
				// drawn lines are removed.
				if (clearPolygon) {
			
						screenPoints.Clear ();
			
				}

				DestroyLineObjs ();
			
				isStraightLine = false;

		}	

		////////////////////////////获取最小和最大的x和y轴上的坐标
		private int GetXMinVectorIndex ()
		{
		
				// Needs at least one screen point; the comparisons are strict, so on ties the
				// first index found is returned.
				float minX = screenPoints [0].x;
				
				int xMinIdx = 0;
			
				for (int i = 0; i < screenPoints.Count; i ++) {
			
						if (screenPoints [i].x < minX) {
				
								minX = screenPoints [i].x;

								xMinIdx = i;
						}
			
				}
			
				return xMinIdx;
		}

		private int GetXMaxVectorIndex ()
		{
		
				float maxX = screenPoints [0].x;
				
				int xMaxIdx = 0;
			
				for (int i = 0; i < screenPoints.Count; i ++) {
			
						if (screenPoints [i].x > maxX) {
				
								maxX = screenPoints [i].x;

								xMaxIdx = i;
						}
			
				}
			
				return xMaxIdx;
		}

		private int GetYMinVectorIndex ()
		{
		
				float minY = screenPoints [0].y;
			
				int yMinIdx = 0;
			
				for (int i = 0; i < screenPoints.Count; i ++) {
			
						if (screenPoints [i].y < minY) {
				
								minY = screenPoints [i].y;

								yMinIdx = i;
						}
			
				}
			
				return yMinIdx;
		}

		private int GetYMaxVectorIndex ()
		{
		
				float maxY = screenPoints [0].y;
			
				int yMaxIdx = 0;
			
				for (int i = 0; i < screenPoints.Count; i ++) {
			
						if (screenPoints [i].y > maxY) {
				
								maxY = screenPoints [i].y;

								yMaxIdx = i;
						}
			
				}
			
				return yMaxIdx;
		}

		////将转入数据的Y和Z值互换的方法///////
		private Vector3 GetReversePointYZ (Vector3 _tempVec)
		{
			
				// Example: (1, 2, 3) becomes (1, 3, 2).
				Vector3 reversetempVec = new Vector3 (_tempVec.x, _tempVec.z, _tempVec.y);
			
				return reversetempVec;
		
		}
		
}
