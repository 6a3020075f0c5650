/*
 * Extension methods on StepDirection2 that sort directions into straight and diagonal and turn
 * them into grid offsets, with north as +y and east as +x.
 */
namespace Rapid
{
    public static class StepDirectionHelper
    {
        /// <summary>
        /// NoDirection counts as straight; every value not listed here, including the four
        /// diagonals, counts as diagonal.
        /// </summary>
        public static bool IsStraightStep(this StepDirection2 direction)
        {
            switch (direction)
            {
                case StepDirection2.NoDirection:
                case StepDirection2.North:
                case StepDirection2.West:
                case StepDirection2.East:
                case StepDirection2.South:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the opposite of IsStraightStep for every value, so NoDirection is not diagonal.
        /// </summary>
        public static bool IsDiagonalStep(this StepDirection2 direction)
        {
            switch (direction)
            {
                case StepDirection2.NoDirection:
                case StepDirection2.North:
                case StepDirection2.West:
                case StepDirection2.East:
                case StepDirection2.South:
                    return false;
                default:
                    return true;
            }
        }

        public static Point2 GetDirection(this StepDirection2 direction)
        {
            switch (direction)
            {
                // Each offset has components in -1..1, so adding it to a cell gives one of that
                // cell's eight neighbours.
                case StepDirection2.NorthWest:
                    return new Point2(-1, 1);
                case StepDirection2.North:
                    return new Point2(0, 1);
                case StepDirection2.NorthEast:
                    return new Point2(1, 1);
                case StepDirection2.West:
                    return new Point2(-1, 0);
                case StepDirection2.East:
                    return new Point2(1, 0);
                case StepDirection2.SouthWest:
                    return new Point2(-1, -1);
                case StepDirection2.South:
                    return new Point2(0, -1);
                case StepDirection2.SouthEast:
                    return new Point2(1, -1);
                // NoDirection and any value not listed above fall here.
                default:
                    return new Point2(0, 0);
            }
        }

        /// <summary>
        /// Scales both axes by distance, so a diagonal moves the full distance on each axis:
        /// NorthWest with 3 gives (-3, 3). A negative distance points the opposite way.
        /// </summary>
        public static Point2 GetDirection(this StepDirection2 direction, int distance)
        {
            switch (direction)
            {
                case StepDirection2.NorthWest:
                    return new Point2(-distance, distance);
                case StepDirection2.North:
                    return new Point2(0, distance);
                case StepDirection2.NorthEast:
                    return new Point2(distance, distance);
                case StepDirection2.West:
                    return new Point2(-distance, 0);
                case StepDirection2.East:
                    return new Point2(distance, 0);
                case StepDirection2.SouthWest:
                    return new Point2(-distance, -distance);
                case StepDirection2.South:
                    return new Point2(0, -distance);
                case StepDirection2.SouthEast:
                    return new Point2(distance, -distance);
                // NoDirection and unlisted values give (0, 0) whatever the distance.
                default:
                    return new Point2(0, 0);
            }
        }
    }
}
