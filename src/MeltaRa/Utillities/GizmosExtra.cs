/*
 * Draws editor gizmo shapes out of straight lines: a circle approximated by a polygon around an
 * axis, and a line that ends in a two-stroke arrowhead.
 */
using UnityEngine;

namespace MeltaRa.Utillities
{
    public static class GizmosExtra
    {
        /// GIZMO DRAWING

        public static void GizmosDrawCircle(Vector3 position, Vector3 up, float size, int divisions)
        {
            // The radius is up scaled to size and then turned 90 degrees about X. Each pass
            // rotates it by 360/divisions about up, so 4 divisions draw four 90-degree chords and
            // 0 draws nothing.
            Vector3 circleRadius = Quaternion.Euler(90, 0, 0) * (up * size);
            for (int i = 0; i < divisions; ++i)
            {
                Vector3 nextCircleRadius = (Quaternion.AngleAxis(360f / divisions, up) * circleRadius);
                Gizmos.DrawLine(position + circleRadius, position + nextCircleRadius);
                circleRadius = nextCircleRadius;
            }
        }

        public static void GizmosDrawArrow(Vector3 from, Vector3 to, float arrowSize)
        {
            Gizmos.DrawLine(from, to);

            Vector3 arrowBase = to - from;
            // Each head stroke is arrowSize long and turned 45 degrees either way about Z.
            arrowBase = (arrowBase.normalized) * arrowSize;

            Gizmos.DrawLine(to, to - Quaternion.Euler(0, 0, 45) * arrowBase);
            Gizmos.DrawLine(to, to - Quaternion.Euler(0, 0, -45) * arrowBase);
        }

    }
}
