using UnityEngine;

namespace IceEngine.Utils
{
    public sealed class PhysicsUtil
    {
        private PhysicsUtil() { }

        #region fields

        #endregion

        #region public methods

        /// <summary>
        /// 得到点击坐标在世界坐标系中的位置（配合plane使用）
        /// </summary>
        public static Vector3 GetPhyWorldPoint()
        {
            // Returns Vector3.zero when the ray through the mouse hits nothing within 10000 units,
            // so a real hit at the origin looks the same.
            Vector3 pos = Vector3.zero;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit rcHit = new RaycastHit();
            if (Physics.Raycast(ray, out rcHit, 10000))
            {
                pos = rcHit.point;
            }
            return pos;
        }

        /// <summary>
        /// 判断点是否在包围盒内(仅针对X,Z轴)
        /// </summary>
        /// <param name="_bounds"></param>
        /// <param name="_point"></param>
        /// <returns></returns>
        public static bool IsPointInBounds(Bounds _bounds, Vector3 _point)
        {
            // The y axis is ignored: a point far above or below the box counts as inside. Edges
            // are inclusive on x and z.
            bool ret = false;

            Vector3 min = _bounds.min;
            Vector3 max = _bounds.max;

            if (_point.x >= min.x && _point.x <= max.x
                && _point.z >= min.z && _point.z <= max.z)
            {
                ret = true;
            }

            return ret;
        }

        #endregion
    }
}
