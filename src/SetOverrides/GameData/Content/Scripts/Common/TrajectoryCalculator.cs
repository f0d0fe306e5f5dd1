/*
 * Static ballistic helpers built on position = v·t + ½·g·t², with gravity defaulting to
 * Physics.gravity. They solve the launch velocity that reaches a target in a given time, sample
 * points along the path and give the position at a given moment.
 */
using UnityEngine;

public class TrajectoryCalculator : MonoBehaviour {
   public static Vector3 GetLaunchVelocity(Vector3 launchLocation, Vector3 target, float flightTime) {
      return GetLaunchVelocity(launchLocation, target, flightTime, Physics.gravity);
   }

   public static Vector3 GetLaunchVelocity(Vector3 launchLocation, Vector3 target, float flightTime, Vector3 gravity) {
      var launchVelocity = target - launchLocation;
      if (flightTime <= 0) {
         return launchVelocity;
      }

      // Solves target − launch = v·T + ½·g·T² for v. For example, displacement (10,0,0), T = 2 and
      // gravity (0,−9.81,0) give (5,0,0) − (0,−9.81,0) = (5,9.81,0).
      return (launchVelocity / flightTime) - (gravity * flightTime * 0.5f );
   }

   public static void GetPointsOnTrajectory(Vector3 launchVelocity, float flightTime, ref Vector3[] points) {
      GetPointsOnTrajectory(launchVelocity,flightTime,ref points,Physics.gravity);
   }

   public static void GetPointsOnTrajectory(Vector3 launchVelocity, float flightTime, ref Vector3[] points, Vector3 gravity) {
      if (points.Length < 2) {
         Debug.LogError("TrajectoryCalculator::GetPointsOnTrajectory() points.Length must be at least 2");
         return;
      }

      float currentTime = 0;
      var pointCount = points.Length;
      var timeStep = flightTime/(pointCount-1);
      for (var i = 0; i < points.Length; i++) {
         // Points are offsets from the launch point, spaced evenly in time from 0 to flightTime.
         // At least two are needed so the step divides by a nonzero interval count.
         points[i] = (launchVelocity * currentTime) + (gravity * currentTime * currentTime * 0.5f);
         currentTime+= timeStep;
      }
   }

   public static Vector3 GetCurrentPosition(Vector3 launchLocation, Vector3 target, float flightTime, float currentTime) {
      return GetCurrentPosition(launchLocation,target,flightTime,currentTime, Physics.gravity);
   }

   public static Vector3 GetCurrentPosition(Vector3 launchLocation, Vector3 target, float flightTime, float currentTime, Vector3 gravity) {
      var launchVelocity = GetLaunchVelocity(launchLocation, target, flightTime, gravity);

      return launchLocation + ((launchVelocity * currentTime) + (gravity * currentTime * currentTime * 0.5f));
   }
}
