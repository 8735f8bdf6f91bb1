/*
 * Static helpers. DateUtils converts between Unix seconds and local DateTime and formats
 * durations. DelegateExtentions invoke delegates that may be null. Extensions covers string and
 * number formatting, RectTransform geometry measured against a parent, another rect or the
 * ScreenRect singleton, and UI setup. JSON, progress-state and TimeSpan helpers follow, plus a
 * base class for read-only wrappers. Unit labels come from LocalizationData with one-letter
 * fallbacks, and the date formatters go through DateUtils.ConvertToDateTime, so they show local
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Kiss.Utils.Network;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Kiss.Utils
{
    public static class DateUtils
    {
        /// <summary>
        /// Adds delay seconds to the local time now and, if that lands before 10:00, moves it to
        /// 10:00 of the same day; at 08:30 a delay of 3600 gives 09:30, which becomes 10:00. Times
        /// at or after 10:00 are kept, including the minutes and seconds.
        /// </summary>
        public static DateTime ToDataLate10IfNeaded(this int delay)
        {
            var result = DateTime.Now + TimeSpan.FromSeconds(delay);
            if (result.Hour < 10)
            {
                result = new DateTime(result.Year, result.Month, result.Day, 10, 0, 0);
            }
            
            return result;
        }
        
        public static DateTime ConvertToDateTime(ulong val)
        {
            // Adds the seconds to the Unix epoch, which gives UTC wall time; adding the local UTC
            // offset for that moment turns it into local time.
            var result = new DateTime(1970, 1, 1).AddSeconds(val);
            result += TimeZone.CurrentTimeZone.GetUtcOffset(result);
            
            return result;
        }

        public static DateTime ConvertToDateTime(long val)
        {
            // Negative values map to the epoch itself instead of being converted to ulong.
            return val < 0 ? new DateTime(1970, 1, 1) : ConvertToDateTime(Convert.ToUInt64(val));
        }
        
        public static ulong ConvertToUnixTimestamp(DateTime dateTime)
        {
            // Inverse of ConvertToDateTime: takes away the local offset to get UTC, then counts
            // whole seconds since the epoch, truncating any fraction.
            return (ulong) (dateTime - TimeZone.CurrentTimeZone.GetUtcOffset(dateTime) - (new DateTime(1970, 1, 1))).TotalSeconds;
        }
        
        public static ulong ConvertToUnixTimeStampMilliseconds(DateTime dateTime)
        {
            return (ulong) (dateTime - TimeZone.CurrentTimeZone.GetUtcOffset(dateTime) - (new DateTime(1970, 1, 1))).TotalMilliseconds;
        }
        
        public static DateTime ConvertToRemaringTime(long val)
        {
            return DateTime.Now.AddSeconds(val);
        }
        
        public static DateTime ConvertToRemaringTime(ulong val)
        {
            return DateTime.Now.AddSeconds(val);
        }

        /// <summary>
        /// Uses UtcNow directly, so no time zone offset is involved.
        /// </summary>
        public static ulong TimeNowUnixTimestamp()
        {
            return (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }
        
        /// <summary>
        /// Writes days, hours, minutes and seconds in that order, skips units that are zero, and
        /// stops once maxSpans units are written. Every unit after the first is padded to two
        /// digits. For example 1 day 2 h 5 min with maxSpans 2 gives "1d 02h " with the fallback
        /// labels. A zero span gives an empty string.
        /// </summary>
        public static string ConvertToShortFormat(TimeSpan timeSpan, int maxSpans)
        {
            var result = string.Empty;
            int counter = 0;

            if (timeSpan.Days > 0)
            {
                result += timeSpan.Days + LocalizationData.instance.GetString("day_short", "d") + " ";
                counter++;
                if (counter >= maxSpans)
                {
                    return result;
                }
            }

            if (timeSpan.Hours > 0)
            {
                // The leading zero is added only when a larger unit was already written, so a lone
                // "5h" stays unpadded.
                if (timeSpan.Hours < 10 && counter != 0)
                {
                    result += "0" + timeSpan.Hours.ToString();    
                }
                else
                {
                    result += timeSpan.Hours.ToString();
                }
                
                result += LocalizationData.instance.GetString("hour_short", "h") + " ";
                counter++;
                if (counter >= maxSpans)
                {
                    return result;
                }
            }
            
            if (timeSpan.Minutes > 0)
            {
                if (timeSpan.Minutes < 10 && counter != 0)
                {
                    result += "0" + timeSpan.Minutes.ToString();    
                }
                else
                {
                    result += timeSpan.Minutes.ToString();
                }
                
                result += LocalizationData.instance.GetString("min_short", "m") + " ";
                counter++;
                if (counter >= maxSpans)
                {
                    return result;
                }
            }
            
            if (timeSpan.Seconds > 0)
            {
                if (timeSpan.Seconds < 10 && counter != 0)
                {
                    result += "0" + timeSpan.Seconds.ToString();    
                }
                else
                {
                    result += timeSpan.Seconds.ToString();
                }
                
                // The seconds unit is the last possible one, so it gets no trailing space and
                // returns straight away.
                result += LocalizationData.instance.GetString("sec_short", "s");
                return result;
            }
            
            return result;
        }
    }  
    
    public static class DelegateExtentions
    {
        /// <summary>
        /// The delegate is copied into a parameter, so the null check and the call use the same
        /// reference even if the source field changes in between. The same holds for every overload
        /// below.
        /// </summary>
        public static void Dispatch(this Action del) 
        { 
            if (del == null) 
                return; 
            del(); 
        }
        public static void Dispatch<T>(this Action<T> del, T param1) 
        { 
            if (del == null) 
                return; 
            del(param1); 
        }
        public static void Dispatch<T1, T2>(this Action<T1, T2> del, T1 param1, T2 param2) 
        { 
            if (del == null) 
                return; 
            del(param1, param2); 
        }
        public static void Dispatch<T1, T2, T3>(this Action<T1, T2, T3> del, T1 param1, T2 param2, T3 param3) 
        { 
            if (del == null) 
                return; 
            del(param1, param2, param3); 
        }
        public static void Dispatch<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> del, T1 param1, T2 param2, T3 param3, T4
            param4)
        {
            if (del == null)
                return;
            del(param1, param2, param3, param4);
        }
    }
    
    public static class Extensions
    {
        public enum DateFormats
        {
            minutesHours,
            day,
            dayMonth,
            dayMonthYear,
            combined
        }

        /// <summary>
        /// Null and empty strings are returned as they are; otherwise the string is cut to at most
        /// maxLength characters.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }
        
        /// <summary>
        /// Strips trailing zeros after the last '.' or ',' and drops the separator if no decimals
        /// remain. For example "12.50" becomes "12.5" and "12.00" becomes "12". Characters after
        /// the last digit, such as " $" in "12.00 $", are stepped over and kept, giving "12 $".
        /// </summary>
        public static string TruncatePrice(this string value)
        {
            var truncated = value;
            bool hadNotNulValue = false;
            
            int separator = truncated.LastIndexOfAny(new[] { '.', ',' });
            // Strings without a separator, and strings with a digit three places after it (three
            // or more decimals), are left untouched.
            if (separator < 0 || separator + 3 < truncated.Length && char.IsDigit(truncated[separator + 3]))
            {
                return truncated;
            }
            
            for (int i = truncated.Length - 1; i >= 0; i--)
            {
                // Scanning from the end, a non-zero digit or a separator met before any zero means
                // there is nothing to strip.
                if (!hadNotNulValue && ((char.IsDigit(truncated[i]) && truncated[i] != '0') 
                    || truncated[i] == '.' 
                    || truncated[i] == ','))
                {
                    break;
                }
                
                // The first zero from the end turns the flag on; from then on, zeros are removed
                // until a non-zero digit or the separator is reached.
                if (!hadNotNulValue && truncated[i] == '0')
                {
                    hadNotNulValue = true;
                }
                
                if (hadNotNulValue && (truncated[i] == ',' || truncated[i] == '.'))
                {
                    // Reaching the separator with the flag on means every decimal was a zero, so
                    // the separator goes too.
                    truncated = truncated.Remove(i, 1);
                    break;
                }
                                
                if (hadNotNulValue && (truncated[i] == '0'))
                {
                    // After removing the zero, the character before it decides the next step: a
                    // non-zero digit ends the scan, while another zero or the separator lets the
                    // loop continue.
                    truncated = truncated.Remove(i, 1);
                    if (hadNotNulValue && truncated[i - 1] != '0' && truncated[i - 1] != ',' && truncated[i - 1] != '.')
                    {
                        break;
                    }
                }
                else if (hadNotNulValue && (truncated[i] != '0' && truncated[i] != ',' && truncated[i] != '.'))
                {
                    break;
                }
            }
            
            return truncated;
        }

        public static void LoadImageAsync(this RawImage image, string url)
        {
            var request = new UrlGetRequest<Texture2D>();
            request.url = url;
            // The lambda captures image, so the texture is set on that RawImage when the request
            // finishes, not when this method returns.
            request.onCompletedResult += (texture) => { image.texture = texture; }; 
            
            request.Start();
        }
        
        /// <summary>
        /// Depth-first search that checks each child and then that child's subtree before moving on
        /// to the next child. Enumerating transform includes inactive children, unlike a plain
        /// GetComponentInChildren. The GameObject itself is not checked, and null is returned when
        /// nothing matches.
        /// </summary>
        public static ComponentType GetComponentInChildrenWithDisabled<ComponentType>(this GameObject go) where ComponentType : Component
        {
            ComponentType result = null;
            
            foreach (Transform child in go.transform)
            {
                result = child.GetComponent<ComponentType>();
                if (result != null)
                {
                    return result;
                }
                
                result = child.gameObject.GetComponentInChildrenWithDisabled<ComponentType>();
                if (result != null)
                {
                    return result;
                }
            }
            
            return result;
        }
        
        public static void SetLayerRecursively(this GameObject obj, int layer)
        {
            obj.layer = layer;
            
            foreach (Transform child in obj.transform)
            {
                // Recurses into every descendant, so the whole hierarchy below obj gets the layer.
                SetLayerRecursively(child.gameObject, layer);
            }
        }
        
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            // Color is a struct, so it is copied, changed and assigned back; changing
            // graphic.color.a directly would not compile.
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
        
        public static void AdjustToTextureSize(this RawImage image)
        {
            if (image.texture == null)
            {
                return;
            }
            
            // Sets the size to the texture's pixel dimensions while keeping the current anchors.
            image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, image.texture.width);
            image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, image.texture.height);
        }
        
        public static Rect Lerp(this Rect from, Rect to, float coef)
        {
            return new Rect(Vector2.Lerp(from.position, to.position, coef), Vector2.Lerp(from.size, to.size, coef));
        }
        
        /// <summary>
        /// Gives the rect's lower-left corner measured from the parent's lower-left corner, plus
        /// the rect's size. With a parent of 200x100, anchorMin (0.5, 0) and offsetMin (10, 5), the
        /// corner is (110, 5). Without a RectTransform parent, the local rect is returned.
        /// </summary>
        public static Rect GetRectRelativeToParent(this RectTransform target)
        {
            var parent = target.parent as RectTransform;
            if (parent == null)
            {
                return target.rect;
            }
            
            Vector2 anchorParentSize = parent.rect.size;
            Vector2 targetMinShift = anchorParentSize;
            targetMinShift.Scale(target.anchorMin);
            targetMinShift += target.offsetMin;

            return new Rect(targetMinShift, target.rect.size);
        }

        public static void SetRectRelativeToParent(this RectTransform target, Rect rect)
        {
            var oldRect = target.GetRectRelativeToParent();
            // Shifts both offsets by how far each corner must move, so the rect ends up exactly at
            // rect without the anchors being changed.
            target.offsetMin += rect.min - oldRect.min;
            target.offsetMax += rect.max - oldRect.max;
        }
        
        /// <summary>
        /// Scales the texture size by the ratio of the standard screen width to the current screen
        /// width. The size is then fitted to maxSize on its longer side, keeping the aspect ratio,
        /// when either side is too large or when canExpand is set. For example, a 400x200 texture
        /// with k = 1 and maxSize 100 gives an aspect of 2 and a size of 100x50.
        /// </summary>
        public static void AdjustSizeByAspect(this RawImage image, float maxSize, bool canExpand = false)
        {
            if (image.texture == null)
            {
                return;
            }
            
            float k = Resolution.Size(Resolution.currentLowerName).x / Resolution.standartScreenResolution.x;
            float width = image.texture.width / k;
            float height = image.texture.height / k;

            if (width > maxSize || height > maxSize || canExpand)
            {
                float aspect = width / height;
                if (aspect < 1)
                {
                    width = maxSize * aspect;
                    height = maxSize;
                }
                else
                {
                    width = maxSize;
                    height = maxSize / aspect;
                }
            }
            
            image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
        
        public static Rect GetWorldRect(this RectTransform transform)
        {
            // https://docs.unity3d.com/ru/2017.2/ScriptReference/RectTransform.GetWorldCorners.html
            Vector3[] corners = new Vector3[4];
            // Taking the min and max over all four world corners gives an axis-aligned box, which
            // also covers rotated rects.
            transform.GetWorldCorners(corners);
            
            return new Rect
                {
                    xMin = Mathf.Min(corners[0].x, corners[1].x, corners[2].x, corners[3].x),
                    yMin = Mathf.Min(corners[0].y, corners[1].y, corners[2].y, corners[3].y),
                    xMax = Mathf.Max(corners[0].x, corners[1].x, corners[2].x, corners[3].x),
                    yMax = Mathf.Max(corners[0].y, corners[1].y, corners[2].y, corners[3].y)
                };
        }
        
        /// <summary>
        /// Expresses this rect in otherRectTransform's local units, measured from its lower-left
        /// corner. Both rects are taken in world space, normalized against the other's world box
        /// and scaled by its local size. If the other spans 0..400 in world x but is 800 wide
        /// locally, a world xMin of 100 maps to 200.
        /// </summary>
        public static Rect GetRelativeRect(this RectTransform transform, RectTransform otherRectTransform)
        {
            Rect rect = transform.GetWorldRect();
            
            Rect otherRect = otherRectTransform.GetWorldRect();
            
            return new Rect
                {
                   xMin =  ((rect.xMin - otherRect.xMin) / otherRect.width) * otherRectTransform.rect.width,
                   yMin =  ((rect.yMin - otherRect.yMin) / otherRect.height) * otherRectTransform.rect.height,
                   xMax =  ((rect.xMax - otherRect.xMin) / otherRect.width) * otherRectTransform.rect.width,
                   yMax =  ((rect.yMax - otherRect.yMin) / otherRect.height) * otherRectTransform.rect.height
                };
        }
        
        public static Rect GetScreenRect(this RectTransform transform)
        {
            return transform.GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform);
        }

        public static Transform Clear(this Transform transform)
        {
            foreach (Transform child in transform)
            {
                // Destroy is deferred to the end of the frame, so the children are still counted
                // under transform until then.
                GameObject.Destroy(child.gameObject);
            }
            
            return transform;
        }
        
        public static bool MouseOutsideRect(this RectTransform transform)
        {
            // The rect is in ScreenRect's local units while Input.mousePosition is in screen
            // pixels. Points exactly on an edge count as inside.
            var rect = transform.GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform);
            return (Input.mousePosition.x < rect.x || Input.mousePosition.x > rect.x + rect.width
                                             || Input.mousePosition.y < rect.y || Input.mousePosition.y > rect.y + rect.height);
        }
        
        /// <summary>
        /// Adds a transparent full-size button under placeholder, on its own canvas sorted one step
        /// below baseCanvas. Clicks that miss everything on baseCanvas land on the blocker and run
        /// action.
        /// </summary>
        public static void CreateBlocker(this Transform placeholder, Canvas baseCanvas, UnityAction action)
        {
            var blocker = new GameObject("Blocker");
            var blockerRectTransform = blocker.AddComponent<RectTransform>();
            blockerRectTransform.SetParent(placeholder);
            blockerRectTransform.anchorMin = Vector3.zero;
            blockerRectTransform.anchorMax = Vector3.one;
            // Anchors spanning 0..1 with a zero sizeDelta make the blocker stretch over the whole
            // placeholder.
            blockerRectTransform.sizeDelta = Vector2.zero;
            
            var blockerCanvas = blocker.AddComponent<Canvas>();
            blockerCanvas.overrideSorting = true;
            blockerCanvas.sortingLayerID = baseCanvas.sortingLayerID;
            blockerCanvas.sortingOrder = baseCanvas.sortingOrder - 1;
            
            // A canvas with overrideSorting needs its own GraphicRaycaster to receive clicks, and
            // the clear Image is what the raycast hits.
            blocker.AddComponent<GraphicRaycaster>();
            blocker.AddComponent<Image>().color = Color.clear;
            blocker.AddComponent<Button>().onClick.AddListener(action);
        }

        public static void SetScreenRect(this RectTransform transform, Rect rect)
        {
            transform.SetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform, rect);
        }
        
        /// <summary>
        /// Same corner-shift approach as SetRectRelativeToParent, but with the rect given in
        /// otherRectTransform's units as GetRelativeRect measures them.
        /// </summary>
        public static void SetRelativeRect(this RectTransform transform, RectTransform otherRectTransform, Rect rect)
        {
            var oldRect = transform.GetRelativeRect(otherRectTransform);
            transform.offsetMin += rect.min - oldRect.min;
            transform.offsetMax += rect.max - oldRect.max;
        }
        
        private static readonly string engineeringNotationFormat = "0.00";
        
        /// <summary>
        /// Cuts rather than rounds. It takes the leading whole part of the millions or thousands
        /// and then copies the next decimals digits straight from the full digit string. For
        /// example 1234567 with decimals 2 gives "1.23M", and 45678 with decimals 1 gives "45.6K";
        /// values under 1000 are printed as they are.
        /// </summary>
        public static string ToStringShort(this ulong value, int decimals = 0)
        {
            char[] chars = value.ToString().ToCharArray();
            string result = string.Empty;

            if (value >= 1000000)
            {
                var millions = value/1000000;
                result = millions.ToString();
                if (decimals > 0)
                {
                    result += ".";
                }

                var decimalsIndex = millions.ToString().Length;
                for (int i = decimalsIndex; i < decimalsIndex + decimals && i < chars.Length; ++i)
                {
                    result += chars[i];
                }
                
                return result + "M";
            }
            
            if (value >= 1000)
            {
                var thousands = value / 1000;
                result = thousands.ToString();
                if (decimals > 0)
                {
                    result += ".";
                }
                
                var decimalsIndex = thousands.ToString().Length;
                for (int i = decimalsIndex; i < decimalsIndex + decimals && i < chars.Length; ++i)
                {
                    result += chars[i];
                }
                
                return result + "K";
            }
            
            return value.ToString();
        }
        
        public static string ToStringRoundShort(this ulong value, int decimals = 0)
        {
            if (value >= 1000000)
            {
                // Rounds to whole units, so 1500000 gives "2M" and 1499 gives "1K".
                return Mathf.Round((float)value / 1000000) + "M";
            }
            
            if (value >= 1000)
            {
                return Mathf.Round((float)value / 1000) + "K";
            }
            
            return value.ToString();
        }     
        
        public static ulong GetUnixTime()
        {
            return (ulong)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }
        
        /// <summary>
        /// Converts the Unix seconds to local time first, then formats by the chosen style; any
        /// value outside the enum falls back to the combined style.
        /// </summary>
        public static string ConvertDateToFormat(this ulong time, DateFormats dataFormat)
        {
            DateTime date = DateUtils.ConvertToDateTime(time);
            switch (dataFormat)
            {
                case DateFormats.minutesHours:
                    return GetMinutesHours(date);
                case DateFormats.day:
                    return GetDayName(date);
                case DateFormats.dayMonth:
                    return GetDayMonth(date);
                case DateFormats.dayMonthYear:
                    return GetDayMonthYear(date);    
                case DateFormats.combined:
                    return GetCombined(date);
                default:
                    return GetCombined(date);
            }
        }
        
        /// <summary>
        /// Shuffles the list in place. Each element gets a random int as its key in a SortedList,
        /// and the list is rebuilt in key order.
        /// </summary>
        public static void MakeMixList<T>(System.Collections.Generic.IList<T> list)
        {
            System.Random random = new System.Random();
            var sortList = new System.Collections.Generic.SortedList<int, T>();
            foreach (var el in list)
            {
                sortList.Add(random.Next(), el);
            }

            list.Clear();
            for (int i = 0; i < sortList.Count; i++)
            {
                list.Add(sortList.Values[i]);
            }
        }

        public static string GetShortString(this string name, int maxCharInName)
        {
            // Keeps maxCharInName - 1 characters and adds "..", so "Alexander" with a limit of 5
            // gives "Alex..". A limit of zero or less leaves the name unchanged.
            return (maxCharInName > 0 && name.Length > maxCharInName) ? name.Substring(0, maxCharInName - 1) + ".." : name;
        }
        
        public static string ToEngineeringNotation(this int number)
        {
            return ToEngineeringNotation((double)number);
        }
        
        public static string ToEngineeringNotation(this float number)
        { 
            return ToEngineeringNotation((double)number);
        }
        
        /// <summary>
        /// The floor of log10 of the magnitude picks a group of three powers of ten, and each group
        /// gets its SI prefix with two decimals. For example 1500 gives log 3.18, case 3, and
        /// "1.50k", while 0.002 gives floor -3 and "2.00m". Values from 1 to under 1000 are
        /// truncated to an int, so 999.9 gives "999", and exactly zero gives "0".
        /// </summary>
        public static string ToEngineeringNotation(this double number)
        {
            var logDecimal = Math.Log10(Math.Abs(number));
            if (Math.Abs(number) >= 1d)
            {
                switch ((int)Math.Floor(logDecimal))
                {
                    case 0:
                    case 1:
                    case 2:
                        return ((int)number).ToString();
                    case 3:
                    case 4:
                    case 5:
                        return (number / 1e3d).ToString(engineeringNotationFormat) + "k";
                    case 6:
                    case 7:
                    case 8:
                        return (number / 1e6d).ToString(engineeringNotationFormat) + "M";
                    case 9:
                    case 10:
                    case 11:
                        return (number / 1e9d).ToString(engineeringNotationFormat) + "G";
                    case 12:
                    case 13:
                    case 14:
                        return (number / 1e12d).ToString(engineeringNotationFormat) + "T";
                    case 15:
                    case 16:
                    case 17:
                        return (number / 1e15d).ToString(engineeringNotationFormat) + "P";
                    case 18:
                    case 19:
                    case 20:
                        return (number / 1e18d).ToString(engineeringNotationFormat) + "E";
                    case 21:
                    case 22:
                    case 23:
                        return (number / 1e21d).ToString(engineeringNotationFormat) + "Z";
                    default:
                        // Any magnitude of 1e24 or more lands here, so the number part can grow
                        // past three digits.
                        return (number / 1e24d).ToString(engineeringNotationFormat) + "Y";
                }
            }
            
            if (Math.Abs(number) > 0d)
            {
                switch ((int)Math.Floor(logDecimal))
                {
                    case -3:
                    case -2:
                    case -1:
                        return (number * 1e3d).ToString(engineeringNotationFormat) + "m";
                    case -6:
                    case -5:
                    case -4:
                        return (number * 1e6d).ToString(engineeringNotationFormat) + "μ";
                    case -9:
                    case -8:
                    case -7:
                        return (number * 1e9d).ToString(engineeringNotationFormat) + "n";
                    case -12:
                    case -11:
                    case -10:
                        return (number * 1e12d).ToString(engineeringNotationFormat) + "p";
                    case -15:
                    case -14:
                    case -13:
                        return (number * 1e15d).ToString(engineeringNotationFormat) + "f";
                    case -18:
                    case -17:
                    case -16:
                        return (number * 1e18d).ToString(engineeringNotationFormat) + "a";
                    case -21:
                    case -20:
                    case -19:
                        return (number * 1e21d).ToString(engineeringNotationFormat) + "z";
                    default:
                        return (number * 1e24d).ToString(engineeringNotationFormat) + "y";
                }
            }
            
            return "0";
        }

        #region private

        private static string GetMinutesHours(this DateTime date)
        {
            return date.ToString("HH:mm");
        }

        private static string GetDayName(this DateTime date)
        {
            string result = date.ToString("dddd");
            
            // The English-style day name from the current culture, lower-cased, is the
            // localization key, and the day name itself is the fallback.
            return LocalizationData.instance.GetString(result.ToLower(), result);
        }

        private static string GetDayMonth(this DateTime date)
        {
            string month =  date.ToString("MMMM");
            
            string day = date.ToString("dd");
            
            string monthKey = "day" + month;
            
            // The key is "day" followed by the month name, and the localized text must contain
            // {amount}, which is replaced with the two-digit day. The fallback gives "March, 05"
            // style text.
            return LocalizationData.instance.GetString(monthKey, month + ", {amount}").Replace("{amount}", day);
        }
        
        private static string GetDayMonthYear(this DateTime date)
        {
            return date.ToString("dd/MM/yy");
        }
        
        private static string GetCombined(this DateTime date)
        {
            // Positive hours means date is in the past.
            double hours = (DateTime.Now - date).TotalHours;
            if (hours < 24)
            {
                // Under 24 hours and the same day of the month gives a clock time; a date from
                // yesterday evening falls through to the day-name check.
                if (date.Day == DateTime.Now.Day)
                {
                    return date.GetMinutesHours();     
                }
            }
            
            if (hours < 168)
            {
                // Within a week, a different weekday gives the weekday name; a date exactly on
                // today's weekday falls through to the full date.
                if (date.DayOfWeek != DateTime.Now.DayOfWeek)
                {
                    return date.GetDayName();
                }
            }
            
            return date.GetDayMonthYear();
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            // Returns true for null, for an empty string and for a string made only of whitespace
            // characters.
            if (value == null) return true;

            for (int i = 0; i < value.Length; i++)
            {
                if (!char.IsWhiteSpace(value[i])) return false;
            }

            return true;
        }
        #endregion
    }

    public static class JsonExtensions
    {
        /// <summary>
        /// Copies the token's properties onto the existing target object with the default
        /// serializer settings, instead of creating a new object.
        /// </summary>
        public static void Populate(this JToken value, object target)
        {
            using (var sr = value.CreateReader())
            {
                Newtonsoft.Json.JsonSerializer.CreateDefault().Populate(sr, target);    
            }
        }
        
        /// <summary>
        /// Treats as empty: a missing token, an array or object with no children, an empty string,
        /// and an explicit JSON null. Numbers, booleans and other types always count as non-empty.
        /// </summary>
        public static bool IsNullOrEmpty(this JToken token)
        {
            return (token == null) ||
                   (token.Type == JTokenType.Array && !token.HasValues) ||
                   (token.Type == JTokenType.Object && !token.HasValues) ||
                   (token.Type == JTokenType.String && token.ToString() == String.Empty) ||
                   (token.Type == JTokenType.Null);
        }
    }
    
    public static class ProgressStateExtentions
    {
        /// <summary>
        /// Only a successful state is checked further. A null result or a result carrying an error
        /// text is turned into a failure by writing state.error and returning false. A state that
        /// is not successful returns true unchanged.
        /// </summary>
        public static bool CheckOnSuccess<T>(this ProgressWithResultState<T> state) where T : IErrorResponse
        {
            if (state.isSuccess)
            {
                if (state.result == null)
                {
                    state.error = "empty result";
                    return false;
                }

                if (!string.IsNullOrEmpty(state.result.error))
                {
                    state.error = state.result.error;
                    return false;
                }
            }
            
            return true;
        }
    }
    
    public static class TimeSpanExtentions
    {
        /// <summary>
        /// Lists each non-zero unit with a "." after its label, separated by spaces, and drops
        /// seconds whenever there is at least one day. For example 1 day 0 h 5 min 3 s gives "1d.
        /// 5m.", and a zero span gives an empty string.
        /// </summary>
        public static string FormatTimeLeft(this TimeSpan timeLeft)
        {
            string timeLeftStr = string.Empty;
            
            if (timeLeft.Days > 0)
            {
                timeLeftStr += timeLeft.Days + LocalizationData.instance.GetString("day_short", "d") + ".";
            }

            if (timeLeft.Hours > 0)
            {
                timeLeftStr += (timeLeftStr.Length > 0 ? " " : string.Empty) + timeLeft.Hours + LocalizationData.instance.GetString("hour_short", "h") + ".";
            }

            if (timeLeft.Minutes > 0)
            {
                timeLeftStr += (timeLeftStr.Length > 0 ? " " : string.Empty)  + timeLeft.Minutes + LocalizationData.instance.GetString("min_short", "m") + ".";
            }

            if (timeLeft.Seconds > 0 && timeLeft.Days <= 0)
            {
                timeLeftStr += (timeLeftStr.Length > 0 ? " " : string.Empty)  + timeLeft.Seconds + LocalizationData.instance.GetString("sec_short", "s") + ".";
            }
            
            return timeLeftStr;
        }
        
        /// <summary>
        /// Gives HH:mm when there is at least one hour and mm:ss otherwise, both zero-padded; 90
        /// seconds gives "01:30". Days are not shown, so 1 day 2 h gives "02:..".
        /// </summary>
        public static string FormatShortTimeLeft(this TimeSpan timeLeft)
        {
            string timeLeftStr = string.Empty;
            if (timeLeft.Hours > 0)
            {
                if (timeLeft.Hours < 10)
                {
                    timeLeftStr += "0" + timeLeft.Hours.ToString();
                }
                else
                {
                    timeLeftStr += timeLeft.Hours.ToString();
                }
                
                timeLeftStr += ":";
                
                if (timeLeft.Minutes < 10)
                {
                    timeLeftStr += "0" + timeLeft.Minutes.ToString();
                }
                else
                {
                    timeLeftStr += timeLeft.Minutes.ToString();
                }
            }
            else
            {
                if (timeLeft.Minutes < 10)
                {
                    timeLeftStr += "0" + timeLeft.Minutes.ToString();
                }
                else
                {
                    timeLeftStr += timeLeft.Minutes.ToString();
                }
                
                timeLeftStr += ":";
                
                if (timeLeft.Seconds < 10)
                {
                    timeLeftStr += "0" + timeLeft.Seconds.ToString();
                }
                else
                {
                    timeLeftStr += timeLeft.Seconds.ToString();
                }
            }
            return timeLeftStr;
        }

        /// <summary>
        /// Same as FormatTimeLeft but writes at most rank units, counting from the largest non-zero
        /// one; 1 day 3 h 20 min with rank 2 gives "1d. 3h.". A rank of 0 gives an empty string.
        /// </summary>
        public static string FormatTimeLeft(this TimeSpan timeLeft, uint rank)
        {
            int unitCounter = 0;
            
            string timeLeftStr = string.Empty;
            
            if (unitCounter < rank && timeLeft.Days > 0)
            {
                timeLeftStr += timeLeft.Days + LocalizationData.instance.GetString("day_short", "d") + ".";
                ++unitCounter;
            }

            if (unitCounter < rank && timeLeft.Hours > 0)
            {
                timeLeftStr += (timeLeftStr.Length > 0 ? " " : string.Empty) + timeLeft.Hours + LocalizationData.instance.GetString("hour_short", "h") + ".";
                ++unitCounter;
            }

            if (unitCounter < rank && timeLeft.Minutes > 0)
            {
                timeLeftStr += (timeLeftStr.Length > 0 ? " " : string.Empty)  + timeLeft.Minutes + LocalizationData.instance.GetString("min_short", "m") + ".";
                ++unitCounter;
            }

            if (unitCounter < rank && timeLeft.Seconds > 0 && timeLeft.Days <= 0)
            {
                timeLeftStr += (timeLeftStr.Length > 0 ? " " : string.Empty)  + timeLeft.Seconds + LocalizationData.instance.GetString("sec_short", "s") + ".";
                ++unitCounter;
            }
            
            return timeLeftStr;
        }
    }

    public class ReadOnlyBase<Type> : IReadOnly where Type : class
    {
        [HideInInspector]
        protected Type _object;

        public ReadOnlyBase()
        {
            
        }
        
        public void SetObject(object obj)
        {
            // The as cast means an object of another type sets _object to null rather than
            // throwing; OnObjectChanged runs in both cases.
            _object = obj as Type;
            OnObjectChanged();
        }
        
        protected virtual void OnObjectChanged()
        {
        }

        /// <summary>
        /// Maps each element to its readOnly wrapper and returns them as a read-only collection. A
        /// null list gives null, not an empty collection.
        /// </summary>
        protected System.Collections.ObjectModel.ReadOnlyCollection<ElementReadOnlyType> GetReadOnlyCollection<ElementType, ElementReadOnlyType>(List<ElementType> list)
            where ElementType : ReadOnlyProvider<ElementReadOnlyType> 
            where ElementReadOnlyType : ReadOnlyBase<ElementType>, new()
        {
            if (list == null)
            {
                return null;
            }
            return list.Select(x => x.readOnly).ToList().AsReadOnly();
        }
    }
}
