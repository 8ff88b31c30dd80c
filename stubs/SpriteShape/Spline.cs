// Stand-in for the 2D SpriteShape package's Spline (UnityEngine.U2D): the control points of a
// shape's outline, each a position with a left and right tangent, kept as data (a prefab sets
// them as the m_ControlPoints list).
using System;
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    [Serializable]
    public class SplineControlPoint
    {
        public Vector3 position;
        public Vector3 leftTangent;
        public Vector3 rightTangent;
    }

    [Serializable]
    public class Spline
    {
        public List<SplineControlPoint> m_ControlPoints = new List<SplineControlPoint>();

        public int GetPointCount()
        {
            return m_ControlPoints.Count;
        }

        public Vector3 GetPosition(int index)
        {
            return m_ControlPoints[index].position;
        }

        public Vector3 GetLeftTangent(int index)
        {
            return m_ControlPoints[index].leftTangent;
        }

        public Vector3 GetRightTangent(int index)
        {
            return m_ControlPoints[index].rightTangent;
        }

        public void SetPosition(int index, Vector3 point)
        {
            m_ControlPoints[index].position = point;
        }

        public void SetLeftTangent(int index, Vector3 tangent)
        {
            m_ControlPoints[index].leftTangent = tangent;
        }

        public void SetRightTangent(int index, Vector3 tangent)
        {
            m_ControlPoints[index].rightTangent = tangent;
        }
    }
}
