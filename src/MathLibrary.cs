using UnityEngine;

//Gets methods that are included in other scripts 
public class MathLibrary
{

    //quantities that are important for computing new vectors/calculation angles
    public const float RadToDeg = 57.295776f;
    /// <summary>
    /// Conversion factors 180/π and π/180 as float constants; for example, π/2 rad × RadToDeg ≈ 90.
    /// </summary>
    public const float DegToRad = 0.017453292f;

    /// <summary>
    /// Gets magnitude of a vector
    /// </summary>
    /// <param name="inVec">input vector</param>
    /// <returns>size of vector</returns>
    public static float VectorMagnitude(Vector2 inVec)
    {
        // Same result as the vector's built-in magnitude.
        return Mathf.Sqrt(inVec.x * inVec.x + inVec.y * inVec.y);
    }

    /// <summary>
    /// Gets magnitude of a vector
    /// </summary>
    /// <param name="inVec"></param>
    /// <returns>size of vector</returns>
    public static float VectorMagnitude(Vector3 inVec)
    {
        return Mathf.Sqrt(inVec.x * inVec.x + inVec.y * inVec.y + inVec.z * inVec.z);

    }

    /// <summary>
    /// Gets dot product without angle difference
    /// </summary>
    /// <param name="a">first vector</param>
    /// <param name="b">second element</param>
    /// <returns>dot product</returns>
    public static float DotProductWithoutDiffAngle(Vector2 a, Vector2 b)
    {
        // Plain dot product, equal to |a|·|b|·cos θ; neither input is normalized.
        return a.x * b.x + a.y * b.y;
    }

    /// <summary>
    /// Gets dot product without angle difference
    /// </summary>
    /// <param name="a">input first element</param>
    /// <param name="b">input second element</param>
    /// <returns>dot product</returns>
    public static float DotProductWithoutDiffAngle(Vector3 a, Vector3 b)
    {
        return a.x * b.x + a.y * b.y + a.z * b.z;        
    }

    ///<summary>
    ///Gets angle between a and b (two vectors)
    ///</summary>
    ///<param name="a">input first element</param>
    ///<param name="b">input second element</param>
    ///<returns>angle between first and second element</returns>
    public static float AngleBetweenVectors(Vector2 a, Vector2 b)
    {
        float dotProd = DotProductWithoutDiffAngle(a, b);
        float lengthA = VectorMagnitude(a);
        float lengthB = VectorMagnitude(b);

        // Result is in degrees, 0 to 180: (1,0) and (0,1) give 90. A zero-length vector divides by
        // zero and gives NaN, and so does a ratio that rounding pushes just past ±1.
        return Mathf.Acos(dotProd / (lengthA * lengthB)) * RadToDeg;
    }

    ///<summary>
    ///Gets angle between a and b (two vectors)
    ///</summary>
    ///<param name="a">input first element</param>
    ///<param name="b">input second element</param>
    ///<returns>Angle between two elements</returns>
    public static float AngleBetweenVectors(Vector3 a, Vector3 b)
    {
        float dotProd = DotProductWithoutDiffAngle(a, b);
        float lengthA = VectorMagnitude(a);
        float lengthB = VectorMagnitude(b);

        return Mathf.Acos(dotProd / (lengthA * lengthB)) * RadToDeg;
    }

    /// <summary>
    /// Reflects vector across a normal
    /// </summary>
    /// <param name="inVec">vector to reflect</param>
    /// <param name="normal">normal of surface</param>
    /// <returns></returns>
    public static Vector2 ReflectVectorAcrossNormal(Vector2 inVec, Vector2 normal)
    {
        float dotProd = DotProductWithoutDiffAngle(inVec, normal);
        // r = v − 2(v·n)n, which is a true reflection only for a unit-length normal: (1,−1) across
        // (0,1) gives (1,1).
        inVec -= 2 * dotProd * normal;
        return inVec;
    }

    /// <summary>
    /// Same formula in 3D; the normal must also be unit length here.
    /// </summary>
    public static Vector3 ReflectVectorAcrossNormal(Vector3 inVec, Vector3 normal)
    {
        float dotProd = DotProductWithoutDiffAngle(inVec, normal);
        inVec -= 2 * dotProd * normal;
        return inVec;
    }
}
