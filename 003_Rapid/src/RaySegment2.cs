/*
 * A segment is an origin, a step direction and a step count, and End, GetPoint and CreateStepper
 * all expand it through StepDirectionHelper. GrowingSquare walks a square spiral outward from the
 * origin, turning at corner points whose reach grows by one each lap, and emits one segment per
 * side once the lap size reaches fromSize. It stops when the walk reaches (toSize, toSize). The
 * list, array and collection overloads share the walk and differ only in where segments go.
 */
using System;
using System.Collections.Generic;

namespace Rapid {

	public struct RaySegment2 : IEquatable<RaySegment2> {

		public Point2 Origin;
		public StepDirection2 Direction;
		/// <summary>
		/// Number of steps along Direction; End and GetPoint scale the direction by it.
		/// </summary>
		public int Distance;

		public static List<RaySegment2> GrowingSquare(int fromSize, int toSize) {

			// The capacity is only a sizing hint and is clamped to zero when toSize is below
			// fromSize.
			List<RaySegment2> list = new List<RaySegment2>(Mathr.Max((toSize - fromSize) * 4, 0));
			GrowingSquare(fromSize, toSize, list);

			return list;
		}

		/// <summary>
		/// Fills the caller's array from index 0 and returns the count written; it stops early once
		/// the array is full.
		/// </summary>
		public static int GrowingSquare(int fromSize, int toSize, RaySegment2[] segments) {

			toSize = Mathr.Max(toSize, 0);
			if (fromSize > toSize) return 0;

			int segmentCount = 0;
			Point2 end = new Point2(toSize, toSize);
			// NOTE: Starting offset because RayStepper.MoveNext starts
			//off with removing the first distance.
			Point2 at = new Point2(1, 0);
			Point2 start = at;
			// Each turn rotates this unit vector through (0,-1), (-1,0), (0,1), (1,0) and back to
			// (0,-1).
			Point2 currentDir = new Point2(0, -1);
			Point2 nextStep = new Point2(1, -1); ;

			int interval = 1;
			int swapper = 0;
			if (fromSize == 0) {
				// A fromSize of 0 first records the origin cell as its own segment, so the array
				// needs at least one slot.
				segments[0] = new RaySegment2(Point2.Zero, Point2.Zero, 1);
				segmentCount++;
			}
			if (toSize == 0) return segmentCount;
			while (at != end) {

				at.StepTo(nextStep);
				// Turning happens only when at lands exactly on the corner held in nextStep.
				if (at != nextStep) continue;

				// NOTE: Counterclockwise 90 degree rotation for plus
				//and minus since currentDir is specified as a unit vector.
				swapper = currentDir.x;
				currentDir.x = currentDir.y;
				currentDir.y = currentDir.x != 0 ? 0 : -swapper;
				// Turning to +x marks a new lap, so the reach grows by one each lap.
				if (currentDir.x > 0) {
					interval += 1;
				}

				if (interval >= fromSize) {
					segments[segmentCount++] = new RaySegment2(start, at);
					// Returns here once the array is full, so the trailing segment is not written.
					if (segmentCount >= segments.Length) return segmentCount;
				}
				// Only the component along the new direction moves, giving corners (1,-1),
				// (-1,-1), (-1,1), (2,1), (2,-2), (-2,-2), (-2,2), (3,2) and so on.
				nextStep.x = currentDir.x != 0 ? currentDir.x * interval : nextStep.x;
				nextStep.y = currentDir.y != 0 ? currentDir.y * interval : nextStep.y;

				start = at;
				start.StepTo(nextStep);

				// NOTE: Sneaky step forward to account for
				//ending diagonals being eaten up by their axis cardinals.
				if (currentDir.x > 0) {
					at.StepTo(nextStep);
				}
			}
			// Closes the last side, which runs only as far as the end point (toSize, toSize).
			segments[segmentCount++] = new RaySegment2(start, at);
			return segmentCount;
		}

		public static void GrowingSquare(int fromSize, int toSize, ICollection<RaySegment2> segments) {

			toSize = Mathr.Max(toSize, 0);
			if (fromSize > toSize) return;

			Point2 end = new Point2(toSize, toSize);
			// NOTE: Starting offset because RayStepper.MoveNext starts
			//off with removing the first distance.
			Point2 at = new Point2(1, 0);
			Point2 start = at;
			Point2 currentDir = new Point2(0, -1);
			Point2 nextStep = new Point2(1, -1); ;

			int interval = 1;
			int swapper = 0;
			if (fromSize == 0) {
				segments.Add(new RaySegment2(Point2.Zero, Point2.Zero, 1));
			}
			if (toSize == 0) return;
			while (at != end) {

				at.StepTo(nextStep);
				if (at != nextStep) continue;

				// NOTE: Counterclockwise 90 degree rotation for plus
				//and minus since currentDir is specified as a unit vector.
				swapper = currentDir.x;
				currentDir.x = currentDir.y;
				currentDir.y = currentDir.x != 0 ? 0 : -swapper;
				if (currentDir.x > 0) {
					interval += 1;
				}

				if (interval >= fromSize) {
					segments.Add(new RaySegment2(start, at));
				}
				nextStep.x = currentDir.x != 0 ? currentDir.x * interval : nextStep.x;
				nextStep.y = currentDir.y != 0 ? currentDir.y * interval : nextStep.y;

				start = at;
				start.StepTo(nextStep);

				// NOTE: Sneaky step forward to account for
				//ending diagonals being eaten up by their axis cardinals.
				if (currentDir.x > 0) {
					at.StepTo(nextStep);
				}
			}
			segments.Add(new RaySegment2(start, at));
		}

		public RaySegment2(Point2 origin, StepDirection2 direction, int distance) {
			this.Origin = origin;
			this.Direction = direction;
			this.Distance = distance;
		}

		public RaySegment2(Point2 origin, Point2 direction, int distance) {
			this.Origin = origin;
			this.Direction = direction.ToStepDirection();
			this.Distance = distance;
		}

		public RaySegment2(Point2 start, Point2 end) {
			this.Origin = start;
			var diff = end - start;
			// The step count is the biggest absolute component of the difference, e.g. start (1,0)
			// and end (1,-1) give difference (0,-1) and Distance 1.
			this.Distance = Point2.Abs(diff).BiggestComponent;
			this.Direction = diff.ToStepDirection();
		}

		public Point2 End { get { return this.Origin + StepDirectionHelper.GetDirection(this.Direction, this.Distance); } }

		public Point2 Min { get { return Point2.Min(this.Origin, this.End); } }
		public Point2 Max { get { return Point2.Max(this.Origin, this.End); } }

		public bool IsAxisAligned { get { return StepDirectionHelper.IsStraightStep(this.Direction); } }
	
		public LineStepper2 CreateStepper() {
			var stepper = new LineStepper2();
			stepper.InitializeLine(this.Origin.x, this.Origin.y, this.End.x, this.End.y);
			return stepper;
		}
		
		public Point2 GetPoint(int at) {
			return this.Origin + StepDirectionHelper.GetDirection(this.Direction, at);
		}

		/// <summary>
		/// Distance is not compared, so segments that differ only in length count as equal, and
		/// GetHashCode matches that.
		/// </summary>
		public bool Equals(RaySegment2 other) {
			return this.Origin == other.Origin && this.Direction == other.Direction;
		}

		public bool Equals(ref RaySegment2 other) {
			return this.Origin == other.Origin && this.Direction == other.Direction;
		}

		public override bool Equals(object obj) {
			return obj is RaySegment2 && Equals((RaySegment2)obj);
		}

		public override int GetHashCode() {
			return Origin.GetHashCode() ^ Direction.GetHashCode();
		}

		/// <summary>
		/// Orders segments by their Max corner alone.
		/// </summary>
		public int CompareTo(RaySegment2 other) {
			return this.Max.CompareTo(other.Max);
		}
	
	}

}
