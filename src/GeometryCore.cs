using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GeometryCore : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    #region Circles

    /// <summary>
    /// Покоординатное пересечение в двух точках
    /// </summary>
    /// <param name="p1">Координаты центра первого круга</param>
    /// <param name="r1">Радиус первого круга</param>
    /// <param name="p2">Координаты центра второго круга</param> 
    /// <param name="r2">Радиус второго круга</param>
    /// <returns>Возвращает 2 вектора координат пересечения или {ноль, ноль} в случае неуспеха</returns>
    public static Vector3[] GetCircleUntersectionPoints(Vector3 p1, float r1, Vector3 p2, float r2)
    {
        // Both slots start at zero so a caller gets two zero vectors whenever the circles do not
        // meet.
        var untersectionPoints = new Vector3[2];
        untersectionPoints[0] = Vector3.zero;
        untersectionPoints[1] = Vector3.zero;

        var xIntr = 0.0f;
        var yIntr = 0.0f;

        // Only x and y count; z of both centers is ignored, so the circles are treated as lying in
        // the XY plane.
        var dist = Mathf.Sqrt(Mathf.Pow(Mathf.Abs(p1.x - p2.x), 2) +
            Mathf.Pow(Mathf.Abs(p1.y - p2.y), 2));

        // Too far apart, one circle inside the other, or concentric centers (dist 0) have no
        // intersection points.
        if (dist > r1 + r2 || dist < Mathf.Abs(r1 - r2) || dist == 0)
        {
            // no intersect points
            return untersectionPoints;
        }

        // a is the distance from p1 to the chord midpoint along the center line. Example:
        // p1=(0,0), r1=5, p2=(8,0), r2=5 gives a=4, h=3, points (4,-3) and (4,3).
        var a = (r1 * r1 - r2 * r2 + dist * dist) / (2 * dist);
        var h = Mathf.Sqrt(Mathf.Pow(r1, 2) - Mathf.Pow(a, 2));
        xIntr = p1.x + a * (p2.x - p1.x) / dist;
        yIntr = p1.y + a * (p2.y - p1.y) / dist;

        // The two points sit h away from the chord midpoint, on either side of the center line;
        // the order of the two results follows from the sign pattern here.
        untersectionPoints[0].x = xIntr + h * (p2.y - p1.y) / dist;
        untersectionPoints[0].y = yIntr - h * (p2.x - p1.x) / dist;

        untersectionPoints[1].x = xIntr - h * (p2.y - p1.y) / dist;
        untersectionPoints[1].y = yIntr + h * (p2.x - p1.x) / dist;

        return untersectionPoints;
    }

    #endregion

    #region Lines

    /// <summary>
    /// Ищет точку лежащую на прямой перпендикулярно заданной.
    /// </summary>
    /// <param name="lineP1">Точка на прямой 1.</param>
    /// <param name="lineP2">Точка на прямой 2.</param>
    /// <param name="sigP">Точка за прямой для определения положения той, которую ищем.</param>
    public static Vector2 PerpendicularPoint(Vector2 lineP1, Vector2 lineP2, Vector2 sigP)
    {
        // r is the signed distance-scale of sigP from the line, in units of the squared line
        // length divided by the denominator below.
        var r_numerator = (lineP2.y - lineP1.y) * (sigP.x - lineP1.x) - (lineP2.x - lineP1.x) * (sigP.y - lineP1.y);
        // Zero when lineP1 equals lineP2, which makes r infinite or NaN.
        var r_Denomenator = Mathf.Pow(lineP2.y - lineP1.y, 2) + Mathf.Pow(lineP2.x - lineP1.x, 2);
        var r = r_numerator / r_Denomenator;

        var px = 0.0f;
        var py = 0.0f;

        // Stepping sigP back along the line normal by r lands on the foot of the perpendicular.
        // Example: line (0,0)-(1,0), sigP (3,2) gives (3,0).
        px = sigP.x - r * (lineP2.y - lineP1.y);
        py = sigP.y + r * (lineP2.x - lineP1.x);

        return new Vector2(px,py);
    }

    /// <summary>
    /// Basic math Funnction to check if 2 lines are crossing
    /// </summary>
    /// <param name="p1">Point 1 on first line</param>
    /// <param name="p2">Point 2 on first line</param>
    /// <param name="p3">Point 1 on second line</param>
    /// <param name="p4">Point 2 on second line</param>
    /// <param name="intersection">Перекрестки</param>
    public static bool LineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, ref Vector2 intersection)
    {
        float A1 = p2.x - p1.x,
                A2 = p3.x - p4.x,
                MINx, MAXx, MINy, MAXy;

        // The bounding boxes are checked first so segments that cannot meet are rejected before
        // any cross products.
        if (A1 < 0.0d)
        {
            MAXx = p1.x;
            MINx = p2.x;
        }
        else
        {
            MAXx = p2.x;
            MINx = p1.x;
        }

        if (A2 > 0.0d)
        {
            if ((MAXx < p4.x) || (p3.x < MINx))
                return false;
        }
        else if ((MAXx < p3.x) || (p4.x < MINx))
            return false;

        float B1 = p2.y - p1.y,
                B2 = p3.y - p4.y;

        if (B1 < 0.0d)
        {
            MAXy = p1.y;
            MINy = p2.y;
        }
        else
        {
            MAXy = p2.y;
            MINy = p1.y;
        }

        if (B2 > 0.0d)
        {
            if ((MAXy < p4.y) || (p3.y < MINy))
                return false;
        }
        else if ((MAXy < p3.y) || (p4.y < MINy))
            return false;

        float C1 = p1.x - p3.x,
                C2 = p1.y - p3.y;

        float AB = B2 * C1 - A2 * C2,
                D = B1 * A2 - A1 * B2;

        // D is the cross product of the two directions; AB and BA must lie between 0 and D
        // (inclusive, sign-adjusted) for the hit to fall within both segments.
        if (D > 0)
        {
            if ((AB < 0.0f) || (AB > D))
                return false;
        }
        else if ((AB > 0.0f) || (AB < D))
            return false;

        float BA = A1 * C2 - B1 * C1;

        if (D > 0)
        {
            if ((BA < 0.0f) || (BA > D))
                return false;
        }
        else if ((BA > 0.0f) || (BA < D))
            return false;

        // Parallel or collinear segments are reported as not crossing, even when they overlap.
        if (D == 0)
            return false;

        // AB / D is the crossing's place along the first segment, from 0 at p1 to 1 at p2.
        float num = AB * A1;
        intersection.x = p1.x + num / D;

        num = AB * B1;
        intersection.y = p1.y + num / D;

        return true;
    }

    private static bool same_sign(float a, float b)
    {
        return (a * b) >= 0.0f;
    }


    /// <summary>
    /// Определяет ближайшую точку на отрезке.
    /// </summary>
    /// <param name="A">Начало отрезка.</param>
    /// <param name="B">Конец отрезка.</param>
    /// <param name="P">Точка, для которой ищется перпендикуляр.</param>
    public static Vector3 GetClosestPointOnLine(Vector3 A, Vector3 B, Vector3 P)
    {
        Vector3 AP = P - A;
        Vector3 AB = B - A;

        // Works in XY only; t is not clamped, so the result can lie on the line beyond A or B.
        // Example: A=(0,0), B=(2,0), P=(3,1) gives (3,0).
        float ab2 = AB.x * AB.x + AB.y * AB.y;
        float ap_ab = AP.x * AB.x + AP.y * AB.y;

        float t = ap_ab / ab2;

        Vector3 result = A + AB * t;
        return result;
    }

    /// <param name="center">Центр круга</param>
    /// <param name="R">Радиус круга</param>
    /// <param name="p1">Координаты первой точки прямой (a, b)</param>
    /// <param name="p2">Координаты второй точки прямой (c, d)</param>
    public static bool IsLineCollideCircle(Vector2 center, float R, Vector2 p1, Vector2 p2)
    {
        var a = p1.x;
        var b = p1.y;

        var c = p2.x;
        var d = p2.y;

        var x0 = center.x;
        var y0 = center.y;

        var r = R;

        // The line through p1 and p2 is treated as infinite, not as a segment; equal points make
        // length zero and the result false via NaN.
        float length = Mathf.Sqrt((c - a) * (c - a) + (d - b) * (d - b));
        var x1 = ((c - a) / length);
        var y1 = ((d - b) / length);

        var v = x1 * (x0 - a) + y1 * (y0 - b);
        var px = v * x1 + a;
        var py = v * y1 + b;
        var distPointToSegment = Mathf.Sqrt((px - x0) * (px - x0) + (py - y0) * (py - y0));

        // Strict comparison: a line exactly tangent to the circle does not count as colliding.
        if (distPointToSegment < r)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion

    #region Custom Algoritms

    /// <summary>
    /// Возвращает разницу в процентах между значениями
    /// </summary>
    /// <param name="V1">Значение 1</param>
    /// <param name="V2">Значение 2</param>
    public static float GetPercencentDiffBtwTwoValues(float V1, float V2)
    {
        // The difference is taken relative to the mean of the two values. Example: 90 and 110 give
        // 20/100*100 = 20. Equal values sum to zero give NaN.
        double average = (V1 + V2) / 2;
        double difference = Mathf.Abs(V1 - V2);
        return Convert.ToSingle(difference / average * 100);
    }

    #endregion

    #region Dependency

    /// <summary>
    /// Axis-aligned square test around the center, inclusive on all edges.
    /// </summary>
    private static bool IsInRectangle(double centerX, double centerY, double radius,
                                     double x, double y)
    {
        return x >= centerX - radius && x <= centerX + radius &&
               y >= centerY - radius && y <= centerY + radius;
    }

    /// <summary>
    /// Проверка: попадает ли точка в круг или нет
    /// </summary>
    /// <param name="center">Координаты центра круга</param>
    /// <param name="radius">Радиус окружности, описывающий зону взаимодействия</param>
    /// <param name="point">Координаты проверяемой точки</param>
    /// <returns>true - если попадает, false - если нет</returns>
    public static bool IsPointInCircle(Vector2 center, double radius, Vector2 point)
    {
        //Попадает ли точка внутрь окружности
        if (Vector2.Distance(center, point) <= radius)
            return true;

        return false;
    }

    #endregion
}
