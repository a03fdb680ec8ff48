/*
 * Converts GPS geometry between GpsData/GpsLocation objects and well-known text. Parsing runs from
 * TryDeserializeToGpsData to TryDeserializeToGpsLocations, which finds the type keyword and strips
 * its parentheses. The text is then split into points at commas and into values at spaces.
 * GetGpsLocationType then settles the type, and the point counts for lines and polygons are
 * checked. Writing goes through ToWellKnownText, which uses the same type logic and re-closes the
 * polygon rings that parsing leaves open. Errors go into a caller-supplied list as one message per
 * failure with a false return; only DeserializeToGpsData throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using VelnoVel.Core;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Models
{
    public static class StringExtensions
    {
        /// <summary>
        /// The prefix and suffix wrap well-known text in a SQL Server geography::STGeomFromText
        /// call. The suffix's 4326 matches EarthSrid, the WGS 84 spatial reference id.
        /// </summary>
        public const string SqlGeographyWellKnownTextPrefix = "geography::STGeomFromText('";
        public const string SqlGeographyWellKnownTextSuffix = "', 4326)";
        public const int EarthSrid = 4326;

        /// <summary>
        /// Deserialize well-known-text to class format.
        /// </summary>
        public static GpsData DeserializeToGpsData(this string wellKnownText)
        {
            GpsData gpsData;
            List<string> errors = new List<string>();

            if (!TryDeserializeToGpsData(wellKnownText, errors, out gpsData))
            {
                // Every false path of TryDeserializeToGpsData adds one message before returning,
                // so errors[0] exists here. Blank input never reaches this throw because it parses
                // to an empty GpsData.
                throw new ArgumentException(errors[0], "wellKnownText");
            }
            return gpsData;
        }

        /// <summary>
        /// With no type string, the type comes from the points: [A,B,A] has equal ends and gives
        /// Area, [A,B] gives Line, and zero or one point gives Point. A given type is parsed by its
        /// entity value with ordinal comparison. Only Point is corrected, to Line, when there are
        /// two or more points; a Line or Area with too few points is left for the caller to reject.
        /// </summary>
        public static GpsLocationType GetGpsLocationType(IList<GpsLocation> validLocations, string locationTypeValue)
        {
            GpsLocationType locationType;

            // Determine type
            if (string.IsNullOrEmpty(locationTypeValue))
            {
                // Figure it out based on number of points

                // If more than 1 then check if first and last are equal - to work out if its an area
                if (validLocations.Count > 1)
                {
                    if (CheckTwoLocationsToSeeIfEqual(validLocations.First(), validLocations.Last()))
                    {
                        locationType = GpsLocationType.Area;
                    }
                    else
                    {
                        locationType = GpsLocationType.Line;
                    }
                }
                else
                {
                    locationType = GpsLocationType.Point;
                }
            }
            else
            {
                // Convert type string to enum value
                locationType = (GpsLocationType)EnumExtensions.ToEnumFromEntityValue(locationTypeValue, typeof(GpsLocationType), StringComparison.Ordinal);

                if(validLocations.Count > 1 && locationType == GpsLocationType.Point)
                    locationType = GpsLocationType.Line;
            }

            return locationType;
        }

        /// <summary>
        /// Two locations are equal only when latitude and longitude match exactly, with no
        /// tolerance. Altitude and measure must each be either both absent or both present and
        /// equal; one present and one absent counts as different. Because &amp;&amp; binds tighter
        /// than ||, each inner test reads as (both set and equal) or (both unset). Double.CompareTo
        /// treats two NaN values as equal.
        /// </summary>
        public static bool CheckTwoLocationsToSeeIfEqual(GpsLocation firstLocation, GpsLocation secondLocation)
        {
            if (firstLocation.Latitude.CompareTo(secondLocation.Latitude) == 0)
            {
                if (firstLocation.Longitude.CompareTo(secondLocation.Longitude) == 0)
                {
                    if (firstLocation.Altitude.HasValue && secondLocation.Altitude.HasValue &&
                        firstLocation.Altitude.Value.CompareTo(secondLocation.Altitude.Value) == 0 ||
                        !firstLocation.Altitude.HasValue && !secondLocation.Altitude.HasValue)
                    {
                        if (firstLocation.Measure.HasValue && secondLocation.Measure.HasValue &&
                            firstLocation.Measure.Value.CompareTo(secondLocation.Measure.Value) == 0 ||
                            !firstLocation.Measure.HasValue && !secondLocation.Measure.HasValue)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static string ToWellKnownText(this GpsData gpsData)
        {
            if (gpsData == null)
                return string.Empty;

            return ToWellKnownText(gpsData.Locations, gpsData.LocationType);
        }

        public static string ToWellKnownText(this IEnumerable<GpsLocation> locations, string locationType = null)
        {
            // Null gives an empty string, and so does an empty sequence, because nothing is
            // appended, not even the type keyword, unless there is at least one location.
            if (locations == null)
                return string.Empty;

            var b = new StringBuilder();

            var locationsList = locations.ToList();

            if (locationsList.Count > 0)
            {
                // Determine type
                GpsLocationType gpsLocationType = GetGpsLocationType(locationsList, locationType);

                // Either POINT, LINESTRING or POLYGON
                b.Append(EnumExtensions.GetEnumEntityValue<string>(gpsLocationType) + " (");

                // An Area is written as a closed ring: [A,B,C] becomes ((A, B, C, A)), and an
                // already closed [A,B,C,A] is not doubled. A single point given as Area has Count
                // 1, so it is written as ((A, A)).
                bool firstAndLastAreEqual = false;

                // if polygon then add "(", remove last position pair, then close with ")"
                if (gpsLocationType == GpsLocationType.Area)
                {
                    firstAndLastAreEqual = locationsList.Count > 1 && CheckTwoLocationsToSeeIfEqual(locationsList[0], locationsList[locationsList.Count - 1]);
                    b.Append("(");
                }

                // Add each coordinate pair
                foreach (var location in locationsList)
                {
                    b.Append(GpsLocationWellKnownTextSerializer.Serialize(location)).Append(", ");
                }
                // Drops the trailing ", " after the last coordinate; the list is non-empty here,
                // so at least one separator was appended.
                b.Length -= 2;

                // if polygon then add "(", remove last position pair, then close with ")"
                if (gpsLocationType == GpsLocationType.Area)
                {
                    if (!firstAndLastAreEqual)
                    {
                        b.Append(", ").Append(GpsLocationWellKnownTextSerializer.Serialize(locationsList[0]));
                    }
                    b.Append(")");
                }

                // Close
                b.Append(")");
            }

            var wkt = b.ToString();
            return wkt;
        }

        public static bool TryDeserializeToGpsData(this string wellKnownText, List<string> errors, out GpsData gpsData)
        {
            // Blank or whitespace-only text counts as success and yields an empty GpsData.
            if (string.IsNullOrWhiteSpace(wellKnownText))
            {
                gpsData = new GpsData();
                return true;
            }

            gpsData = null;

            // The list may be partly filled when parsing fails; those points are discarded because
            // gpsData stays null.
            var locations = new List<GpsLocation>();

            string locationType;
            if (!TryDeserializeToGpsLocations(wellKnownText, errors, locations, out locationType))
            {
                return false;
            }

            // The type comes from the canonical entity value found in the text, or is inferred
            // from the points when no keyword was present. So text with no keyword and equal ends,
            // such as 1 2, 3 4, 1 2, becomes an Area.
            GpsLocationType gpsLocationType = GetGpsLocationType(locations, locationType);

            // LINESTRING checks
            if (gpsLocationType == GpsLocationType.Line)
            {
                // If a line is a single position then its an invalid well-known-text string
                if (locations.Count <= 1)
                {
                    errors.Add(AppResources.LINESTRINGMustSpecifyAtLeastTwoPoints);
                    return false;
                }
            }

            // POLYGON checks
            if (gpsLocationType == GpsLocationType.Area)
            {
                // If a polygon has 2 positions then its an invalid well-known-text string
                if (locations.Count <= 3)
                {
                    // A polygon needs a closed ring of at least four points, such as A,B,C,A. This
                    // rejects A,B,C, and also an inferred Area of A,B,A.
                    errors.Add(AppResources.POLYGONSTRINGMustHaveAtLeast3Points);
                    return false;
                }

                // If a polygon has closed the gap around the points (A,B,C,A) then remove the last location
                if (locations.Count > 3)
                {
                    // The count check above guarantees more than three points, so the final point
                    // is always dropped. That leaves the open ring A,B,C, and ToWellKnownText
                    // appends the first point again on output.
                    locations.RemoveAt(locations.Count - 1);
                }
            }

            // Return data transport object
            gpsData = new GpsData { LocationType = EnumExtensions.GetEnumEntityValue<string>(gpsLocationType) };
            foreach (var gpsLocation in locations)
            {
                gpsData.Locations.Add(gpsLocation);
            }

            return true;
        }

        private static bool StripParenthesis(ref string innerWellKnownText, List<string> errors)
        {
            // Both ends must carry a parenthesis. TrimStart and TrimEnd then remove every leading
            // and trailing one, so a polygon's doubled brackets, as in ((1 2, 3 4, 5 6, 1 2)),
            // also reduce to the bare coordinate list.
            if (!innerWellKnownText.StartsWith("(", StringComparison.Ordinal) || !innerWellKnownText.EndsWith(")", StringComparison.Ordinal))
            {
                errors.Add(AppResources.WellKnownTextMustBeInCorrectFormat);
                return false;
            }

            // Remove inner brackets
            innerWellKnownText = innerWellKnownText.TrimStart('(').TrimEnd(')');

            return true;
        }

        private static bool TryDeserializeToGpsLocations(string wellKnownText, List<string> errors, List<GpsLocation> locations, out string locationType)
        {
            // Clear outputs
            locationType = null;
            // Clears the caller's list first, so a reused list never carries points from an
            // earlier parse.
            locations.Clear();

            // The stored locationType is the canonical entity value rather than the matched text,
            // since the search below ignores case.
            string lineTypeName = EnumExtensions.GetEnumEntityValue<string>(GpsLocationType.Line);
            string pointTypeName = EnumExtensions.GetEnumEntityValue<string>(GpsLocationType.Point);
            string polygonTypeName = EnumExtensions.GetEnumEntityValue<string>(GpsLocationType.Area);

            string innerWellKnownText;

            // Work out type
            var wktTrimmed = wellKnownText.Trim();
            // Each name is searched for anywhere in the trimmed text. When more than one is found,
            // the line name wins, then point, then polygon.
            int lineTypeStartIndex = wktTrimmed.IndexOf(lineTypeName, StringComparison.OrdinalIgnoreCase);
            int pointTypeStartIndex = wktTrimmed.IndexOf(pointTypeName, StringComparison.OrdinalIgnoreCase);
            int polygonTypeStartIndex = wktTrimmed.IndexOf(polygonTypeName, StringComparison.OrdinalIgnoreCase);

            if (lineTypeStartIndex >= 0)
            {
                locationType = lineTypeName;

                // Extract string between brackets for positions
                innerWellKnownText = wktTrimmed.Remove(lineTypeStartIndex, lineTypeName.Length).Trim();

                // Only the first occurrence of the name is removed, and what remains must be
                // wrapped in parentheses or the parse fails.
                if(!StripParenthesis(ref innerWellKnownText, errors))
                    return false;
            }
            else if (pointTypeStartIndex >= 0)
            {
                locationType = pointTypeName;

                // Extract string between brackets for positions
                innerWellKnownText = wktTrimmed.Remove(pointTypeStartIndex, pointTypeName.Length).Trim();

                if (!StripParenthesis(ref innerWellKnownText, errors))
                    return false;
            }
            else if (polygonTypeStartIndex >= 0)
            {
                locationType = polygonTypeName;

                // Extract string between brackets for positions
                innerWellKnownText = wktTrimmed.Remove(polygonTypeStartIndex, polygonTypeName.Length).Trim();

                if (!StripParenthesis(ref innerWellKnownText, errors))
                    return false;
            }
            else
            {
                // With no keyword, locationType stays null and the type is inferred later.
                // Parentheses are not stripped in this case, and the number styles below do not
                // allow them, so "(1 2)" fails as an invalid longitude.
                innerWellKnownText = wktTrimmed;
            }

            // Parse values into location points
            if (!TryDeserializeWellKnownTextLocationsToGpsLocations(innerWellKnownText, errors, locations))
            {
                return false;
            }

            return true;
        }

        private static bool TryDeserializeWellKnownTextLocationsToGpsLocations(string wellKnownTextPositions, List<string> errors, List<GpsLocation> locations)
        {
            // Commas separate the points and empty entries are dropped, so "1 2,,3 4" gives two
            // points and "" gives none. Parsing stops at the first bad point, leaving the earlier
            // points in the list.
            var positionPairs = wellKnownTextPositions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var positionPair in positionPairs)
            {
                GpsLocation location;
                if (!TryDeserializeWellKnownTextLocationToGpsLocation(positionPair.Trim(), errors, out location))
                {
                    return false;
                }
                locations.Add(location);
            }
            return true;
        }

        private static bool TryDeserializeWellKnownTextLocationToGpsLocation(string location, List<string> errors, out GpsLocation gpsLocation)
        {
            gpsLocation = null;
            // Values are separated by spaces only. Longitude comes first, so "18.5 -33.9" gives
            // longitude 18.5 and latitude -33.9.
            var positionPair = location.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (positionPair.Length < 2)
            {
                errors.Add(AppResources.LocationPointMustSpecifyLongAndLat);
                return false;
            }

            // Longitude
            double longitude;
            // Only a leading sign and a decimal point are allowed, with the invariant culture.
            // Exponent forms such as 1e3 are rejected, and the decimal separator is always a dot.
            if (!Double.TryParse(positionPair[0].Trim(), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out longitude))
            {
                errors.Add(string.Format(CultureInfo.InvariantCulture, AppResources.InvalidLongitudeCoordinate, location));
                return false;
            }
            if (longitude < -180d || longitude > 180d)
            {
                errors.Add(AppResources.LongitudeValuesMustBeBetweenMinus180And180Deg);
                return false;
            }

            // Latitude
            double latitude;
            if (!Double.TryParse(positionPair[1].Trim(), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out latitude))
            {
                errors.Add(string.Format(CultureInfo.InvariantCulture, AppResources.InvalidLatitudeCoordinate, location));
                return false;
            }
            if (latitude < -90d || latitude > 90d)
            {
                errors.Add(AppResources.LatitudeValuesMustBeBetweenMinus90And90Deg);
                return false;
            }

            // Optional: Altitude
            double? altitude = null;
            // The third and fourth values are an optional altitude and measure, with the same
            // number rules and no range check.
            if (positionPair.Length > 2)
            {
                double parsedAltitude;
                if (!Double.TryParse(positionPair[2].Trim(), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out parsedAltitude))
                {
                    errors.Add(string.Format(CultureInfo.InvariantCulture, AppResources.InvalidAltitudeValue, location));
                    return false;
                }
                altitude = parsedAltitude;
            }

            // Optional: Measure
            double? measure = null;
            if (positionPair.Length > 3)
            {
                double parsedMeasure;
                if (!Double.TryParse(positionPair[3].Trim(), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out parsedMeasure))
                {
                    errors.Add(string.Format(CultureInfo.InvariantCulture, AppResources.InvalidMeasureValue, location));
                    return false;
                }
                measure = parsedMeasure;
            }

            // Somethings weird
            if (positionPair.Length > 4)
            {
                // This count check runs after the optional values are parsed, so a five-value
                // entry with a bad third value reports the altitude error instead.
                errors.Add(AppResources.GeoLocationsCurrentlyOnlySupportsLongLatAltAndMeasureCoords);
                return false;
            }

            gpsLocation = new GpsLocation { Longitude = longitude, Latitude = latitude, Altitude = altitude, Measure = measure };
            return true;
        }
    }
}
