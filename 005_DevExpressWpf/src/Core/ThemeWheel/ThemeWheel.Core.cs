/*
 * Defines helpers for editing a color scheme in WPF, where the scheme is a set of named colors.
 * ColorSchemeGroup reads key/color pairs from a ResourceDictionary's Color and SolidColorBrush
 * entries, and ApplyToResourceDictionary writes changed ones back. A GroupRule holds an untouched
 * base group and an edited current group. Setting BaseItems calls Reset, which rebuilds the
 * current group, and ChangeColor then spreads one edited color to the others by the rule's policy.
 * GroupRuleHelper supplies the HSB shifting and the index picking the rules share, where hue,
 * saturation and brightness are fractions in 0..1. Two converters and two color-distance criteria
 * complete the set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Runtime;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Wpf.Core.ColorSystems;
using Hsb = DevExpress.Wpf.Core.ColorSystems.Hsb;
using System.Windows.Media.Media3D;

namespace DevExpress.Wpf.Core.ThemeWheel {
	#region ColorGroupCriterion
	/// <summary>
	/// Contract for measuring how far apart two colors are and for finding a representative color
	/// for the first count entries of an array.
	/// </summary>
	abstract class ColorGroupCriterion {
		internal abstract double GetDistance(Color color1, Color color2);
		internal abstract Color CalcCenter(Color[] colors, int count);
	}
	class RgbColorGroupCriterion : ColorGroupCriterion {
		internal override double GetDistance(Color color1, Color color2) {
			// Uses the linear scRGB channels as 3D coordinates, so the distance is plain Euclidean
			// length; alpha plays no part.
			Vector3D v1 = new Vector3D(color1.ScR, color1.ScG, color1.ScB);
			Vector3D v2 = new Vector3D(color2.ScR, color2.ScG, color2.ScB);
			return (v1 - v2).Length;
		}
		/// <summary>
		/// Averages each scRGB channel over colors[0..count), so count must be at least 1 and no
		/// larger than the array; the result is always opaque.
		/// </summary>
		internal override Color CalcCenter(Color[] colors, int count) {
			float sumR = 0f, sumG = 0f, sumB = 0f;
			for (int i = 0; i < count; i++) {
				sumR += colors[i].ScR;
				sumG += colors[i].ScG;
				sumB += colors[i].ScB;
			}
			sumR /= count;
			sumG /= count;
			sumB /= count;
			return Color.FromScRgb(1f, sumR, sumG, sumB);
		}
	}
	class HueColorGroupCriterion : ColorGroupCriterion {
		internal override double GetDistance(Color color1, Color color2) {
            Hsb.Color hsbColor1 = Hsb.Color.FromRgbColor(color1);
			Hsb.Color hsbColor2 = Hsb.Color.FromRgbColor(color2);
			double delta = Math.Abs(hsbColor1.ScH - hsbColor2.ScH);
			// Hue is a fraction of a circle, so a gap over half is measured the other way round:
			// hues 0.9 and 0.1 give delta 0.8, reported as 0.2.
			return delta >= 0.5 ? 1.0 - delta : delta;
		}
		internal override Color CalcCenter(Color[] colors, int count) {
			float sumH = 0f;
			for (int i = 0; i < count; i++) {
				sumH += Hsb.Color.FromRgbColor(colors[i]).ScH;
			}
            // Takes the arithmetic mean of the hue fractions without wrapping, then builds an
            // opaque color at fixed 0.5 saturation and 0.5 brightness, so only hue carries
            // information.
            return Hsb.Color.FromScHsb(1f, sumH / count, 0.5f, 0.5f).ToRgbColor();
		}
	}
	#endregion
	#region RoundDoubleConverter
	/// <summary>
	/// Binding converter that shows a double as a whole-number string; ProvideValue returns the
	/// instance itself, so it can be written inline as a XAML markup extension.
	/// </summary>
	public class RoundDoubleConverter : MarkupExtension, IValueConverter {
		#region IValueConverter Members
		public object Convert(object obj, Type type, object param, CultureInfo culture) {
			// Returns null rather than throwing when the target type or source value does not
			// match.
			if(type != typeof(string)) return null;
			if(!(obj is double)) return null;
			// Math.Round defaults to round-half-to-even, so 2.5 shows as "2" and 3.5 as "4";
			// formatting uses the current culture, not the culture argument.
			return Math.Round((double)obj).ToString();
		}
		public object ConvertBack(object obj, Type type, object param, CultureInfo culture) {
			if(type != typeof(double)) return null;
			if(!(obj is string)) return null;
			double result;
			// Text that does not parse yields 0 instead of leaving the source unchanged.
			if(double.TryParse((string)obj, out result)) return (double)result;
			return 0;
		}
		#endregion
		#region MarkupExtension
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
		#endregion
	}
	#endregion
	#region ColorToHexConverter
	/// <summary>
	/// Binding converter between a Color and an ARGB hex string without a '#' prefix.
	/// </summary>
	public class ColorToHexConverter : MarkupExtension, IValueConverter {
		#region IValueConverter Members
		public object Convert(object obj, Type type, object param, CultureInfo culture) {
			if(type != typeof(string)) return null;
			if(!(obj is Color)) return null;
			Color color = (Color)obj;
			// Packs A, R, G, B into one int. With alpha 128 or more the int is negative, and hex
			// formatting then prints its two's-complement bits, so opaque blue gives "FF0000FF".
			// No leading zeros are added: a transparent color with G 0x12 and B 0x34 gives "1234".
			return ((color.A << 24) + (color.R << 16) + (color.G << 8) + color.B).ToString("X");
		}
		public object ConvertBack(object obj, Type type, object param, CultureInfo culture) {
			if(type != typeof(Color)) return null;
			if(!(obj is string)) return null;
			uint colorHex;
			// HexNumber accepts only hex digits, so a leading '#' or "0x" fails and null is
			// returned.
			if(!uint.TryParse((string)obj, NumberStyles.HexNumber, null, out colorHex)) return null;
			// Each shift followed by a byte cast keeps the low eight bits of that field, so short
			// input fills from blue upward: "1234" becomes A=0, R=0, G=0x12, B=0x34, matching what
			// Convert produces.
			return
				Color.FromArgb(
					(byte)(colorHex >> 24),
					(byte)(colorHex >> 16),
					(byte)(colorHex >> 8),
					(byte)(colorHex));
		}
		#endregion
		#region MarkupExtension
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
		#endregion
	}
	#endregion
	#region ColorHarmonic
	/// <summary>
	/// Named palette: a display name plus a list of colors, starting empty rather than null.
	/// </summary>
	public class ColorHarmonic {
		public string Name { get; set; }
        public List<Color> Palette {
			get { return paletteCore; }
			set { paletteCore = value; }
		}
        List<Color> paletteCore = new List<Color>();
	}
	#endregion
	#region Colors (Internal)
	/// <summary>
	/// One named entry of a scheme; Color is a field, so the struct's channels can be assigned in
	/// place through the item.
	/// </summary>
	class ColorSchemeGroupItem {
        internal Color Color = Colors.Black;
		internal string Key = string.Empty;
	}
	class ColorSchemeGroup : ICloneable {
		#region Static
		/// <summary>
		/// Sizes the array to the dictionary's entry count as an upper bound, copies only
		/// string-keyed Color or SolidColorBrush values in enumeration order, and then shrinks
		/// Count to the number copied. Shrinking keeps the filled prefix.
		/// </summary>
		internal static ColorSchemeGroup FromResourceDictionary(ResourceDictionary resources) {
			ColorSchemeGroup result = new ColorSchemeGroup();
			if(resources == null || resources.Count == 0) return result;
			result.Count = resources.Count;
			int index = 0;
			System.Collections.IDictionaryEnumerator enumerator = resources.GetEnumerator();
			while(enumerator.MoveNext()) {
				if(enumerator.Key is string) {
                    if(enumerator.Value is Color) {
						result.items[index].Key = (string)enumerator.Key;
                        result.items[index].Color = (Color)enumerator.Value;
						index++;
					}
					if(enumerator.Value is SolidColorBrush) {
						result.items[index].Key = (string)enumerator.Key;
                        result.items[index].Color = ((SolidColorBrush)enumerator.Value).Color;
						index++;
					}
				}
			}
			result.Count = index;
			return result;
		}
		#endregion
		#region Fields
		ColorSchemeGroupItem[] items;
		#endregion
		#region Properties (Internal)
		/// <summary>
		/// Hands out the stored item object itself, so callers change the group by assigning to the
		/// returned item's Color or Key.
		/// </summary>
		internal ColorSchemeGroupItem this[int index] {
			get {
				if(items == null) throw new IndexOutOfRangeException();
				if(index < 0 || index > items.GetLength(0)) throw new IndexOutOfRangeException();
				return items[index];
			}
		}
		internal int Count {
			get {
				if(items == null) return 0;
				return items.GetLength(0);
			}
			// Resizes while keeping the first min(old, new) items and filling new slots with fresh
			// black, empty-keyed items; setting 0 drops the array, and a negative value throws.
			set {
				if(value < 0) throw new IndexOutOfRangeException();
				if(value == Count) return;
				if(value == 0) {
					items = null;
					return;
				}
				ColorSchemeGroupItem[] newItems = new ColorSchemeGroupItem[value];
				int count = value > Count ? Count : value;
				for(int i = 0; i < count; i++) {
					newItems[i] = items[i];
				}
				for(int i = count; i < newItems.GetLength(0); i++) {
					newItems[i] = new ColorSchemeGroupItem();
				}
				items = newItems;
			}
		}
		#endregion
		#region Methods (Internal)
		/// <summary>
		/// BeginInit/EndInit wrap the loop so the writes are handled as one batch. A key is
		/// overwritten only when its current value is exactly a SolidColorBrush or a Color and
		/// differs; brushes are replaced with a new SolidColorBrush rather than changed. Missing
		/// keys and other value types are left alone.
		/// </summary>
		internal void ApplyToResourceDictionary(ResourceDictionary resources) {
			resources.BeginInit();
			for(int i = 0; i < Count; i++) {
				object value = resources[items[i].Key];
				if(value != null) {
					if(value.GetType() == typeof(SolidColorBrush) && ((SolidColorBrush)value).Color != items[i].Color)
                        resources[items[i].Key] = new SolidColorBrush(items[i].Color);
					else if(value.GetType() == typeof(Color))
                        if ((Color)value != items[i].Color) resources[items[i].Key] = items[i].Color;
				}
			}
			resources.EndInit();
		}
		/// <summary>
		/// Creates new item objects, so editing the clone's colors never touches this group;
		/// string.Clone returns the same string, which is harmless because strings are immutable.
		/// </summary>
		internal ColorSchemeGroup Clone() {
			ColorSchemeGroup result = new ColorSchemeGroup();
			result.Count = Count;
			for(int i = 0; i < Count; i++) {
				result[i].Color = items[i].Color;
				result[i].Key = (string)items[i].Key.Clone();
			}
			return result;
		}
		/// <summary>
		/// Reorders items in place, so every index-based reference, such as a rule's base index,
		/// refers to a different item afterwards.
		/// </summary>
		public void Sort(Comparison<ColorSchemeGroupItem> comparison) {
			Array.Sort(items, comparison);
		}
		#endregion
		#region ICloneable Members
		object ICloneable.Clone() {
			return Clone();
		}
		#endregion
	}
	#endregion
    /// <summary>
    /// Static helpers shared by the group rules: picking a representative index, shifting colors in
    /// HSB, and averaging.
    /// </summary>
    class GroupRuleHelper {
        #region GetIndexOfAverageColor
        /// <summary>
        /// Despite the variable name, this measures the mean of R, G and B, a gray level, rather
        /// than saturation. It returns the index whose level is closest to the group mean, keeping
        /// the earlier index on ties. For levels 0.2, 0.5 and 0.9 the mean is about 0.533, so index
        /// 1 is returned.
        /// </summary>
        internal static int GetIndexOfAverageColor(ColorSchemeGroup g) {
            int result = 0;
            float averageSaturation = 0f;
            for (int i = 0; i < g.Count; i++) averageSaturation += (g[i].Color.ScR + g[i].Color.ScG + g[i].Color.ScB) / 3;
            averageSaturation /= g.Count;
            // Every level lies in 0..1, so any difference is below the starting delta of 1, and
            // some index replaces the default 0.
            float delta = 1;
            for (int i = 0; i < g.Count; i++) {
                float current = (g[i].Color.ScR + g[i].Color.ScG + g[i].Color.ScB) / 3;
                if (Math.Abs(current - averageSaturation) < delta) {
                    result = i;
                    delta = Math.Abs(current - averageSaturation);
                }
            };
            return result;
        }
        #endregion
        #region GetIndexOfAverageSaturationColor
        /// <summary>
        /// Same nearest-to-mean search as GetIndexOfAverageColor, but over HSB saturation; the
        /// rules use it to choose their initial base item.
        /// </summary>
        internal static int GetIndexOfAverageSaturationColor(ColorSchemeGroup g) {
            int result = 0;
            float averageSaturation = 0f;
            for (int i = 0; i < g.Count; i++) averageSaturation += Hsb.Color.FromRgbColor(g[i].Color).ScS;
            averageSaturation /= g.Count;
            float delta = 1;
            for (int i = 0; i < g.Count; i++) {
                float current = Hsb.Color.FromRgbColor(g[i].Color).ScS;
                if (Math.Abs(current - averageSaturation) < delta) {
                    result = i;
                    delta = Math.Abs(current - averageSaturation);
                }
            };
            return result;
        }
        #endregion
        #region GetIndexOfDarkestColor
        /// <summary>
        /// Reads g[0] first, so the group must not be empty; the strict comparison keeps the first
        /// of equally dark items.
        /// </summary>
        internal static int GetIndexOfDarkestColor(ColorSchemeGroup g) {
            int result = 0;
            float value = (g[0].Color.ScR + g[0].Color.ScG + g[0].Color.ScB) / 3;
            for (int i = 0; i < g.Count; i++) {
                float currentValue = (g[i].Color.ScR + g[i].Color.ScG + g[i].Color.ScB) / 3;
                if (currentValue < value) {
                    result = i;
                    value = currentValue;
                }
            };
            return result;
        }
        #endregion
        #region GetIndexOfLightestColor
        /// <summary>
        /// Mirror of GetIndexOfDarkestColor using the highest gray level; also needs a non-empty
        /// group.
        /// </summary>
        internal static int GetIndexOfLightestColor(ColorSchemeGroup g) {
            int result = 0;
            float value = (g[0].Color.ScR + g[0].Color.ScG + g[0].Color.ScB) / 3;
            for (int i = 0; i < g.Count; i++) {
                float currentValue = (g[i].Color.ScR + g[i].Color.ScG + g[i].Color.ScB) / 3;
                if (currentValue > value) {
                    result = i;
                    value = currentValue;
                }
            };
            return result;
        }
        #endregion
        #region ScaleItems
        /// <summary>
        /// Shifts a color by HSB offsets. Hue wraps once, so 0.9 + 0.3 becomes 0.2, which covers
        /// any offset within -1..1. Saturation and brightness are clamped to 0..1.
        /// </summary>
        internal static Color ScaleColor(Color oldColor, float dH, float dS, float dB) {
            Hsb.Color hsbColor = Hsb.Color.FromRgbColor(oldColor);
            // Zero saturation or brightness is replaced with 0.001, both before the shift and
            // after clamping, so the HSB color given to ToRgbColor never has either at exactly
            // zero.
            if (hsbColor.ScS == 0f) hsbColor.ScS = 0.001f;
            if (hsbColor.ScB == 0f) hsbColor.ScB = 0.001f;
            hsbColor.ScH += dH;
            if (hsbColor.ScH > 1f) hsbColor.ScH -= 1f;
            if (hsbColor.ScH < 0f) hsbColor.ScH += 1f;
            hsbColor.ScS += dS;
            if (hsbColor.ScS > 1f) hsbColor.ScS = 1f;
            if (hsbColor.ScS < 0f) hsbColor.ScS = 0f;
            hsbColor.ScB += dB;
            if (hsbColor.ScB > 1f) hsbColor.ScB = 1f;
            if (hsbColor.ScB < 0f) hsbColor.ScB = 0f;
            if (hsbColor.ScS == 0f) hsbColor.ScS = 0.001f;
            if (hsbColor.ScB == 0f) hsbColor.ScB = 0.001f;
            return hsbColor.ToRgbColor();
        }
        /// <summary>
        /// Writes shifted copies of baseGroup into resultGroup index by index, so resultGroup needs
        /// at least as many items; the source group is left unchanged.
        /// </summary>
        internal static void ScaleItems(ColorSchemeGroup baseGroup, ColorSchemeGroup resultGroup, float dH, float dS, float dB) {
            for (int i = 0; i < baseGroup.Count; i++)
                resultGroup[i].Color = ScaleColor(baseGroup[i].Color, dH, dS, dB);
        }
        #endregion
        #region GetAverageColor
        /// <summary>
        /// Averages the scRGB channels and returns an opaque color; an empty group divides by zero.
        /// </summary>
        internal static Color GetAverageColor(ColorSchemeGroup g) {
            float r = 0f, g1 = 0f, b = 0f;
            for (int i = 0; i < g.Count; i++) {
                r += g[i].Color.ScR;
                g1 += g[i].Color.ScG;
                b += g[i].Color.ScB;
            }
            return Color.FromScRgb(1f, r / g.Count, g1 / g.Count, b / g.Count);
        }
        #endregion
    }
	#region GroupRule/s (Internal)
	/// <summary>
	/// Policy for editing a group: Items is the edited result, BaseItems the source, and BaseIndex
	/// the item whose edits drive the others.
	/// </summary>
	abstract class GroupRule {
        internal abstract ColorSchemeGroup Items { get; }
        internal abstract ColorSchemeGroup BaseItems { get; set; }
        internal abstract bool CanSetBase { get; }
        internal abstract int BaseIndex { get; set; }
        internal abstract void ChangeColor(int index, Color color);
        internal abstract void Reset();
	}
    /// <summary>
    /// Keeps baseGroup as given and edits currentGroup, a clone made by Reset. ResetCurrentGroup
    /// lets subclasses reshape the clone and choose a base index.
    /// </summary>
    class DefaultGroupRule : GroupRule {
        #region Fields
        protected ColorSchemeGroup baseGroup;
        protected ColorSchemeGroup currentGroup;
        protected int baseIndexCore;
        #endregion
        protected virtual bool IsEmpty { get { return baseGroup == null; } }
        #region Methods (Virtual, Protected)
        protected virtual void ResetCurrentGroup() {
        }
        #endregion
        #region Properties (Override)
        internal override bool CanSetBase { get { return true; } }
        /// <summary>
        /// Assigning a new source immediately rebuilds the edited group and discards earlier edits.
        /// </summary>
        internal override ColorSchemeGroup BaseItems {
            get { return baseGroup; }
            set {
                baseGroup = value;
                Reset();
            }
        }
        internal override ColorSchemeGroup Items { get { return currentGroup; } }
        internal override int BaseIndex {
            get { return baseIndexCore; }
            set {
                if (!CanSetBase) throw new InvalidOperationException("Base index can not be set for this rule.");
                if (IsEmpty) throw new InvalidOperationException("Base index can not be set for rule is empty.");
                // -1 means no base item; any other value must index the current group.
                if (value < -1 || value >= currentGroup.Count) throw new IndexOutOfRangeException("Invalid base index value.");
                baseIndexCore = value;
            }
        }
        #endregion
        #region Methods (Override)
        /// <summary>
        /// Plain rule: only the edited item changes.
        /// </summary>
        internal override void ChangeColor(int index, Color color) {
            currentGroup[index].Color = color;
        }
        /// <summary>
        /// The base index is cleared before the empty check, so a rule without a source still
        /// reports -1.
        /// </summary>
        internal override void Reset() {
            baseIndexCore = -1;
            if (IsEmpty) return;
            currentGroup = baseGroup.Clone();
            ResetCurrentGroup();
        }
        #endregion
    }
    #endregion
    #region CustomGroupRule
    /// <summary>
    /// Adds workGroup, a normalized copy of the source, plus running HSB offsets; currentGroup is
    /// always workGroup shifted by dH, dS and dB.
    /// </summary>
    class CustomGroupRule : DefaultGroupRule {
        #region Fields
        protected ColorSchemeGroup workGroup;
        protected float dH, dS, dB;
        #endregion
        internal override ColorSchemeGroup Items { get { return currentGroup; } }
        internal override void ChangeColor(int index, Color color) {
            // Editing the base item sets the offsets to the edited color minus the base group's
            // original color, then re-derives every item from workGroup.
            if (index == baseIndexCore) {
                Hsb.Color hsbColor = Hsb.Color.FromRgbColor(color);
                Hsb.Color baseHsbColor = Hsb.Color.FromRgbColor(baseGroup[index].Color);
                dS = hsbColor.ScS - baseHsbColor.ScS;
                dB = hsbColor.ScB - baseHsbColor.ScB;
                dH = hsbColor.ScH - baseHsbColor.ScH;
                GroupRuleHelper.ScaleItems(workGroup, currentGroup, dH, dS, dB);
            }
            else {
                // Editing any other item stores it unshifted in workGroup, so later base edits
                // move it from where the user put it; the displayed item takes the exact color.
                workGroup[index].Color = GroupRuleHelper.ScaleColor(color, -dH, -dS, -dB);
                currentGroup[index].Color = color;
            }
        }
        /// <summary>
        /// Order matters: offsets are zeroed and workGroup is built and normalized before
        /// currentGroup is cloned from it. The base index starts at the item of average saturation.
        /// </summary>
        internal override void Reset() {
            if (IsEmpty) return;
            baseIndexCore = GroupRuleHelper.GetIndexOfAverageSaturationColor(baseGroup);
            dH = 0f; dB = 0f; dS = 0f;
            workGroup = baseGroup.Clone();
            ResetWorkGroup();
            currentGroup = workGroup.Clone();
            ResetCurrentGroup();
        }
        protected virtual void ResetWorkGroup() {
        }
    }
    #endregion
    #region LockedGroupRule
    /// <summary>
    /// Derives every item from the source group using one shared set of offsets, so items keep
    /// their original HSB relations.
    /// </summary>
    class LockedGroupRule : DefaultGroupRule {
        #region Fields
        private float dS = 0;
        private float dH = 0;
        private float dB = 0;
        #endregion
        /// <summary>
        /// Called from Reset after the clone; clears the offsets and starts at the
        /// average-saturation item instead of -1.
        /// </summary>
        protected override void ResetCurrentGroup() {
            dS = 0f; dH = 0f; dB = 0;
            baseIndexCore = GroupRuleHelper.GetIndexOfAverageSaturationColor(baseGroup);
        }
        internal override void ChangeColor(int index, Color color) {
            Hsb.Color newColor = Hsb.Color.FromRgbColor(color);
            Hsb.Color oldColor = Hsb.Color.FromRgbColor(baseGroup[index].Color);
            // The base item sets all three offsets, while any other item only resets the hue
            // offset. Then every item, the edited one included, is rebuilt from baseGroup. With
            // base hue 0.2 and a new hue of 0.3, dH is 0.1 and the whole group rotates by 0.1.
            if (baseIndexCore == index) {
                dS = newColor.ScS - oldColor.ScS;
                dB = newColor.ScB - oldColor.ScB;
                dH = newColor.ScH - oldColor.ScH;
            } else
                dH = newColor.ScH - oldColor.ScH;
            GroupRuleHelper.ScaleItems(baseGroup, currentGroup, dH, dS, dB);
        }
    }
    #endregion
    #region CompoundGroupRule
    /// <summary>
    /// Measures offsets against workGroup, the normalized colors, rather than the raw source.
    /// </summary>
    class CompoundGroupRule : CustomGroupRule {
        internal override void ChangeColor(int index, Color color) {
            Hsb.Color newColor = Hsb.Color.FromRgbColor(color);
            Hsb.Color oldColor = Hsb.Color.FromRgbColor(workGroup[index].Color);
            if (baseIndexCore == index) {
                dS = newColor.ScS - oldColor.ScS;
                dB = newColor.ScB - oldColor.ScB;
                dH = newColor.ScH - oldColor.ScH;
            }
            else {
                // The hue offset becomes the edited color's hue minus that item's stored hue, and
                // the item is stored back shifted by the negated offsets. Rescaling then shows it
                // as the color chosen, up to clamping, while the others rotate by the same hue
                // amount.
                dH = newColor.ScH - oldColor.ScH;
                workGroup[index].Color = GroupRuleHelper.ScaleColor(color, -dH, -dS, -dB);
            }
            GroupRuleHelper.ScaleItems(workGroup, currentGroup, dH, dS, dB);
        }
    }
    #endregion
    #region MonochromaticGroupRule
    class MonochromaticGroupRule : CompoundGroupRule {
        /// <summary>
        /// Gives every working color the plain mean hue of the source, keeping each color's own
        /// saturation and brightness.
        /// </summary>
        protected override void ResetWorkGroup() {
            float averageHue = 0f;
            for (int i = 0; i < baseGroup.Count; i++)
                averageHue += Hsb.Color.FromRgbColor(baseGroup[i].Color).ScH;
            averageHue /= baseGroup.Count;
            for (int i = 0; i < baseGroup.Count; i++) {
                Hsb.Color hsbColor = Hsb.Color.FromRgbColor(baseGroup[i].Color);
                hsbColor.ScH = averageHue;
                workGroup[i].Color = hsbColor.ToRgbColor();
            }
        }
    }
    #endregion
    #region ComplementaryGroupRule
    class ComplementaryGroupRule : CompoundGroupRule {
        /// <summary>
        /// Folds hues above 0.5 down by 0.5 and averages them, then snaps each hue to that average
        /// or the average plus 0.5, whichever is nearer. Hues 0.1 and 0.7 fold to 0.1 and 0.2,
        /// giving an average of 0.15; 0.1 snaps to 0.15 and 0.7 to 0.65.
        /// </summary>
        protected override void ResetWorkGroup() {
            float averageHue = 0f;
            Hsb.Color hsbColor;
            for (int i = 0; i < baseGroup.Count; i++) {
                hsbColor = Hsb.Color.FromRgbColor(baseGroup[i].Color);
                if (hsbColor.ScH > 0.5) averageHue += hsbColor.ScH - 0.5f;
                else averageHue += hsbColor.ScH;
            }
            averageHue /= baseGroup.Count;
            for (int i = 0; i < baseGroup.Count; i++) {
                hsbColor = Hsb.Color.FromRgbColor(baseGroup[i].Color);
                if (Math.Abs(hsbColor.ScH - averageHue) < Math.Abs(hsbColor.ScH - averageHue - 0.5)) hsbColor.ScH = averageHue;
                else if ((averageHue + 0.5f) == 1.0) hsbColor.ScH = 0f;
                else hsbColor.ScH = averageHue + 0.5f;
                workGroup[i].Color = hsbColor.ToRgbColor();
            }
        }
    }
    #endregion
    #region TriadGroupRule
    class TriadGroupRule : CompoundGroupRule {
        /// <summary>
        /// Folds each hue into the first third of the circle and averages, then snaps each color to
        /// the nearest of the three evenly spaced hues, measured without wrapping. Hues 0.05, 0.4
        /// and 0.75 fold to 0.05, about 0.067 and about 0.083, giving targets of about 0.067, 0.4
        /// and 0.733.
        /// </summary>
        protected override void ResetWorkGroup() {
            float averageHue = 0f;
            Hsb.Color hsbColor;
            float secondHue = 0.33333333f, thirdHue = 0.66666666f;
            for (int i = 0; i < baseGroup.Count; i++) {
                hsbColor = Hsb.Color.FromRgbColor(baseGroup[i].Color);
                if (hsbColor.ScH > thirdHue) averageHue += hsbColor.ScH - thirdHue;
                else if (hsbColor.ScH > secondHue) averageHue += hsbColor.ScH - secondHue;
                else averageHue += hsbColor.ScH;
            }
            averageHue /= baseGroup.Count;
            float hue1 = averageHue;
            float hue2 = averageHue + secondHue;
            float hue3 = averageHue + thirdHue;
            float delta, optimalHue;
            for (int i = 0; i < baseGroup.Count; i++) {
                hsbColor = Hsb.Color.FromRgbColor(baseGroup[i].Color);
                delta = Math.Abs(hsbColor.ScH - hue1);
                optimalHue = hue1;
                // Strict comparisons keep the earlier candidate when distances tie.
                if (delta > Math.Abs(hsbColor.ScH - hue2)) {
                    delta = Math.Abs(hsbColor.ScH - hue2);
                    optimalHue = hue2;
                }
                if (delta > Math.Abs(hsbColor.ScH - hue3)) {
                    delta = Math.Abs(hsbColor.ScH - hue3);
                    optimalHue = hue3;
                }
                hsbColor.ScH = optimalHue;
                workGroup[i].Color = hsbColor.ToRgbColor();
            }
        }
    }
    #endregion
    #region ShadesGroupRule
    /// <summary>
    /// Makes every item a shade of one color: a shared hue and saturation, with each item's own
    /// brightness from the source.
    /// </summary>
    class ShadesGroupRule : DefaultGroupRule {
        protected override void ResetCurrentGroup() {
            float saturation = 0f, hue = 0f;
            for(int i = 0; i < baseGroup.Count; i++) {
                Hsb.Color color = Hsb.Color.FromRgbColor(baseGroup[i].Color);
                saturation += color.ScS;
                hue += color.ScH;
            }
            // Takes arithmetic means of saturation and hue across the source; the base index is
            // then fixed at 0.
            saturation /= baseGroup.Count;
            hue /= baseGroup.Count;
            SetEqualSaturationAndHue(currentGroup, saturation, hue);
            baseIndexCore = 0;
        }
        /// <summary>
        /// Moves all items to the edited color's hue and saturation, using source brightness, so
        /// earlier brightness edits on other items are lost. The edited item then takes the exact
        /// color, including its own brightness.
        /// </summary>
        internal override void ChangeColor(int index, Color color) {
            Hsb.Color hsbColor = Hsb.Color.FromRgbColor(color);
            SetEqualSaturationAndHue(currentGroup, hsbColor.ScS, hsbColor.ScH);
            currentGroup[index].Color = color;
        }
        protected void SetEqualSaturationAndHue(ColorSchemeGroup g, float saturation, float hue) {
            for(int i = 0; i < baseGroup.Count; i++) {
                Hsb.Color hsbColor = Hsb.Color.FromRgbColor(baseGroup[i].Color);
                hsbColor.ScH = hue;
                hsbColor.ScS = saturation;
                // Zero brightness is lifted to 0.0001 before converting back.
                if (hsbColor.ScB == 0.0f) hsbColor.ScB = 0.0001f;
                g[i].Color = hsbColor.ToRgbColor();
            }
        }
    }
    #endregion
    #region ExactGroupRule
    /// <summary>
    /// Gives every item the same color: the item whose gray level is closest to the mean at reset,
    /// or whatever color is edited later, with the edit's index ignored.
    /// </summary>
    class ExactGroupRule : DefaultGroupRule {
        protected override void ResetCurrentGroup() {
            FillColorGroupWithColor(currentGroup[GroupRuleHelper.GetIndexOfAverageColor(currentGroup)].Color);
            baseIndexCore = 0;
        }
        internal override void ChangeColor(int index, Color color) {
            FillColorGroupWithColor(color);
        }
        protected void FillColorGroupWithColor(Color value) {
            for(int i = 0; i < currentGroup.Count; i++) {
                currentGroup[i].Color = value;
                // Each item keeps its own alpha from the source group; this assignment works
                // because Color is a field of the item object.
                currentGroup[i].Color.ScA = baseGroup[i].Color.ScA;
            }
        }
    }
    #endregion
}
