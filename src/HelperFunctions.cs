/*
 * Angle, mapping and screen helpers shared by many scripts. Angles are in degrees unless a name
 * says radians, and UnifyAngle brings them into [0, 360).
 */
using UnityEngine;

public static class HelperFunctions
{
    public static float DegToRad(float degrees)
    {
        return degrees * Mathf.Deg2Rad;
    }

    public static float RadToDeg(float radians)
    {
        return radians * Mathf.Rad2Deg;
    }

    // E.g. -90 gives 270 and 450 gives 90.
    public static float UnifyAngle(float degrees)
    {
        degrees %= 360.0f;
        if (degrees < 0.0f)
        {
            degrees += 360.0f;
        }
        return degrees >= 360.0f ? 0.0f : degrees;
    }

    /* The direction of a vector, in degrees. */
    public static float GetAngle(Vector2 vector)
    {
        return UnifyAngle(RadToDeg(Mathf.Atan2(vector.y, vector.x)));
    }

    /* The unit vector pointing at an angle given in degrees. */
    public static Vector2 GetVector(float degrees)
    {
        return new Vector2(Mathf.Cos(DegToRad(degrees)), Mathf.Sin(DegToRad(degrees)));
    }

    /* Maps x on the line through the points a and b, then clamps the image to max and min when asked. */
    public static float ImageOf(float x, Vector2 a, Vector2 b, bool clampMax = false, float max = 0.0f, bool clampMin = false, float min = 0.0f)
    {
        float image = a.y + (x - a.x) * (b.y - a.y) / (b.x - a.x);
        if (clampMax && image > max)
        {
            image = max;
        }
        if (clampMin && image < min)
        {
            image = min;
        }
        return image;
    }

    public static Vector2 GetScreenSize()
    {
        return new Vector2(Screen.width, Screen.height);
    }

    /* The game's native screen is 150 x 200 pixels; PixelSnap2 puts a pixel at 0.05 world units. */
    public static Vector2 GetNativeScreenSize(bool inWorldUnits)
    {
        Vector2 nativeSize = new Vector2(150.0f, 200.0f);
        return inWorldUnits ? nativeSize * 0.05f : nativeSize;
    }

    public static void Log(string message, bool isError)
    {
        if (isError)
        {
            Debug.LogError(message);
        }
        else
        {
            Debug.Log(message);
        }
    }
}
