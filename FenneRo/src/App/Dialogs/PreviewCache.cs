/*
 * Keeps one PreviewCache object per project photo, plus one shared, size-limited LRU map from
 * cache file paths to CacheEntry objects that hold preview and output bitmaps with their
 * histograms. A preview is looked up in that map first, then in the cache folder, and is otherwise
 * rebuilt by shrinking the source photo, or loading a RAW file, to DefaultPreviewWidth and saving
 * it back. Histograms follow the same pattern: an XML .hist file is reused when its region and
 * weighting match, otherwise it is recomputed and written. SaveProcessedPreview builds a 256-level
 * correction curve from the keyframe means, applies it to a copy of the preview through
 * ApplyDeflickerAndMeasure, and saves the result with its histogram. The static settings are
 * copied into every DeflickerParameters snapshot, so changing them makes earlier outputs stale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Media;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace App.Dialogs
{
	/// <summary>
	/// This class keeps track of data for each image in the project.
	/// It contains pointers to the relevant files such as .jpg preview
	/// and thumbnail images including text data about the image.
	/// </summary>
	public class PreviewCache
	{
		/// <summary>
		/// Orders keys from least to most recently used. The linked list holds the order, and the
		/// dictionary maps each key to its node so that removal by key needs no list scan. Callers
		/// remove a key before adding it again, as LruCache does, so each key keeps a single node.
		/// </summary>
		public class RecencyList<T>
		{
			LinkedList<T> list;
			Dictionary<T, LinkedListNode<T>> dict;
			public void Add(T t)
			{
				this.dict[t] = this.list.AddLast(t);
			}
			/// <summary>
			/// Drops the oldest key from both structures. The list must not be empty, because First
			/// is read before anything is removed.
			/// </summary>
			public void RemoveOldest()
			{
				this.dict.Remove(this.list.First.Value);
				this.list.RemoveFirst();
			}
			/// <summary>
			/// Removing an absent key does nothing, so callers can refresh a key's recency without
			/// checking first.
			/// </summary>
			public void Remove(T t)
			{
				LinkedListNode<T> node;
				if (this.dict.TryGetValue(t, out node))
				{
					this.list.Remove(node);
					this.dict.Remove(t);
				}
			}
			public int Count { get { return this.list.Count; } }
			public void Clear()
			{
				list.Clear();
				dict.Clear();
			}
			/// <summary>
			/// Oldest key. Reading it on an empty list throws, because the list's First is null.
			/// </summary>
			public T First
			{
				get
				{
					return list.First.Value;
				}
			}
			public RecencyList()
			{
				this.list = new LinkedList<T>();
				this.dict = new Dictionary<T, LinkedListNode<T>>();
			}
		}

		#region DictionaryHelper Classes

		/// <summary>
		/// Dictionary with a size limit. Every indexer read or write moves the key to the newest
		/// end of evictionList, and a write that pushes Count over capacity drops the oldest key.
		/// TryGetValue, ContainsKey and enumeration leave the recency order alone. Example with
		/// capacity 3: set A, B and C, read A through the indexer, then set D; B is now the oldest
		/// and is removed.
		/// </summary>
		public class LruCache<TKey, TValue> : IDictionary<TKey, TValue>
		{
			/// <summary>
			/// Only the two Remove overloads and Add(KeyValuePair) take this lock. The indexer and
			/// the other members run without it.
			/// </summary>
			private System.Object thisLock = new System.Object();
			private Dictionary<TKey, TValue> dictionary;
			private PreviewCache.RecencyList<TKey> evictionList;
			/// <summary>
			/// The same dictionary seen through ICollection, which gives the key-and-value
			/// Contains, CopyTo and Remove that Dictionary exposes only explicitly.
			/// </summary>
			private ICollection<KeyValuePair<TKey, TValue>> collection;
			private int capacity;

			public LruCache(int capacity)
			{
				// A capacity of zero would make every write evict its own key at once, so it is
				// rejected.
				if (capacity <= 0)
				{
					throw new ArgumentException("capacity should always be bigger than 0");
				}

				this.dictionary = new Dictionary<TKey, TValue>(capacity);
				this.collection = dictionary;
				this.capacity = capacity;
				this.evictionList = new PreviewCache.RecencyList<TKey>();
			}

			/// <summary>
			/// The indexer replaces an existing key silently, but here a duplicate key throws. Code
			/// that replaces an entry therefore calls Remove first.
			/// </summary>
			public void Add(TKey key, TValue value)
			{
				if (!this.ContainsKey(key))
				{
					this[key] = value;
				}
				else
				{
					throw new ArgumentException("An attempt was made to insert a duplicate key in the cache.");
				}
			}

			public bool ContainsKey(TKey key)
			{
				return this.dictionary.ContainsKey(key);
			}

			public ICollection<TKey> Keys
			{
				get
				{
					return this.dictionary.Keys;
				}
			}

			public bool Remove(TKey key)
			{
				bool isRemoved = false;
				lock (this.thisLock)
				{
					// Both structures are updated under one lock, so a key cannot remain in one
					// after leaving the other.
					isRemoved = this.dictionary.Remove(key);
					this.evictionList.Remove(key);
				}

				return isRemoved;
			}

			public bool TryGetValue(TKey key, out TValue value)
			{
				return this.dictionary.TryGetValue(key, out value);
			}

			public ICollection<TValue> Values
			{
				get
				{
					return this.dictionary.Values;
				}
			}

			public TValue this[TKey key]
			{
				get
				{
					// A missing key throws KeyNotFoundException before the recency order changes.
					TValue value = this.dictionary[key];
					// Reading counts as use: the key is unlinked and added again at the newest
					// end.
					this.evictionList.Remove(key);
					this.evictionList.Add(key);
					return value;
				}
				set
				{
					this.dictionary[key] = value;
					this.evictionList.Remove(key);
					this.evictionList.Add(key);
					// A single write can push the count at most one over the limit, so one
					// eviction brings Count back to capacity. The key just written is the newest,
					// so with capacity of at least 1 it is never the one removed. An evicted value
					// that holds resources is disposed.
					if (this.dictionary.Count > this.capacity)
					{
						// First is read here, before RemoveOldest discards that key from the
						// recency list.
						IDisposable evicted = this.dictionary[this.evictionList.First] as IDisposable;
						this.dictionary.Remove(this.evictionList.First);
						this.evictionList.RemoveOldest();
						if (evicted != null)
							evicted.Dispose();
					}
				}
			}

			public void Add(KeyValuePair<TKey, TValue> item)
			{
				lock (this.thisLock)
				{
					this.Add(item.Key, item.Value);
				}
			}

			/// <summary>
			/// Clears both structures so that no stale key remains in the recency order.
			/// </summary>
			public void Clear()
			{
				dictionary.Clear();
				evictionList.Clear();
			}

			public bool Contains(KeyValuePair<TKey, TValue> item)
			{
				return this.collection.Contains(item);
			}

			public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
			{
				this.collection.CopyTo(array, arrayIndex);
			}

			public int Count
			{
				get
				{
					return this.dictionary.Count;
				}
			}

			public bool IsReadOnly
			{
				get
				{
					return false;
				}
			}

			/// <summary>
			/// Removes only when both key and value match. The recency order changes only if
			/// something was actually removed.
			/// </summary>
			public bool Remove(KeyValuePair<TKey, TValue> item)
			{
				bool isRemoved = false;
				lock (thisLock)
				{
					isRemoved = this.collection.Remove(item);
					if (isRemoved)
					{
						this.evictionList.Remove(item.Key);
					}
				}
				return isRemoved;
			}

			public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
			{
				return this.collection.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return this.dictionary.GetEnumerator();
			}
		}
		#endregion

		/// <summary>
		/// Describes which part of a preview a histogram covers and whether its mean is weighted. A
		/// cached entry is reused only when its region equals the image's current one.
		/// </summary>
		public class PreviewRegion : ICloneable
		{
			public PreviewRegion()
			{
				UseWeightedAverage = false;
				SubRect   = new RectangleF(0f, 0f, 0f, 0f);
			}
			public bool UseWeightedAverage;
			public RectangleF SubRect;
			/// <summary>
			/// The argument must be a PreviewRegion; any other type makes the cast throw.
			/// </summary>
			public override bool Equals(object o)
			{
				PreviewRegion temp = (PreviewRegion) o;
				if (this.UseWeightedAverage == temp.UseWeightedAverage && this.SubRect.Equals (temp.SubRect)) return true;
				return false;
			}
			/// <summary>
			/// A shallow copy is enough, because both fields are value types.
			/// </summary>
			public object Clone()
			{
				return this.MemberwiseClone();
			}
        }
        /// <summary>
        /// This class stores the deflicker options and the keyframe
        /// values that a preview image was made with.
        /// </summary>
        public class DeflickerParameters : ICloneable
		{
			/// <summary>
			/// Copies the static curve settings as they stand now, with all luminance values
			/// zeroed. PreviewValid stores this form when it is set to false.
			/// </summary>
			public DeflickerParameters()
			{
				this.HighlightRolloff   = PreviewCache.HighlightRolloff;
				this.UseLookupTable     = PreviewCache.UseLookupTable;
				this.UsePowerCurve      = PreviewCache.UsePowerCurve;
				this.UseLinearCurve     = PreviewCache.UseLinearCurve;
				this.HighlightThreshold = PreviewCache.HighlightThresholdPercent;
				this.DesiredLuminance = 0.0;
				this.InputLuminance   = 0.0;
				this.DesiredStdDev    = 0.0;
				this.InputStdDev      = 0.0;
				this.PreviewWidth     = 32.0;
			}
			/// <summary>
			/// Snapshot of the current static settings plus this image's keyframe values. Cache
			/// entries and saved outputs are tagged with it so that a later snapshot can be
			/// compared against them.
			/// </summary>
			public DeflickerParameters( PreviewCache image )
			{
				this.HighlightRolloff   = PreviewCache.HighlightRolloff;
				this.UseLookupTable     = PreviewCache.UseLookupTable;
				this.UsePowerCurve      = PreviewCache.UsePowerCurve;
				this.UseLinearCurve     = PreviewCache.UseLinearCurve;
				this.HighlightThreshold = PreviewCache.HighlightThresholdPercent;
				this.DesiredLuminance = image.keyframe.DesiredLuminance;
				this.InputLuminance   = image.keyframe.InputLuminance;
				this.DesiredStdDev    = image.keyframe.DesiredStdDev;
				this.InputStdDev      = image.keyframe.InputStdDev;
				this.PreviewWidth     = image.keyframe.PreviewWidth;
			}
			public bool UsePowerCurve;
			public bool UseLinearCurve;
			public bool UseLookupTable;
			public bool HighlightRolloff;
			public double HighlightThreshold;
			public double DesiredLuminance;
			public double InputLuminance;
			public double DesiredStdDev;
			public double InputStdDev;
			public double PreviewWidth;
			/// <summary>
			/// All ten fields must match exactly, doubles included. Any change to a curve flag, the
			/// highlight threshold, a keyframe mean or deviation, or the preview width therefore
			/// makes a stored output count as stale. A null argument throws when its fields are
			/// read.
			/// </summary>
			public override bool Equals( object o )
			{
				DeflickerParameters temp = (DeflickerParameters) o;
				if( this.UsePowerCurve  == temp.UsePowerCurve 
					&& this.UseLinearCurve  == temp.UseLinearCurve 
					&& this.UseLookupTable  == temp.UseLookupTable 
					&& this.HighlightRolloff  == temp.HighlightRolloff 
					&& this.HighlightThreshold == temp.HighlightThreshold 
					&& this.DesiredLuminance == temp.DesiredLuminance 
					&& this.InputLuminance == temp.InputLuminance 
					&& this.DesiredStdDev == temp.DesiredStdDev 
					&& this.InputStdDev  == temp.InputStdDev 
					&& this.PreviewWidth == temp.PreviewWidth ) return true;
				return false;
			}
			public object Clone()
			{
				return this.MemberwiseClone();
			}
			/// <summary>
			/// The flags and the threshold printed here come from the current static settings, not
			/// from this object's copies; only the luminance and deviation values are the
			/// instance's own. Example: desired 120 and input 100 print as "Lum=120.00/100.00".
			/// </summary>
			public override string ToString()
			{
				string format = "Lum={0:n2}/{1:n2}, {5:n2}/{6:n2}, NL={2}, SH = {7}, C={3}, F={4}";
				object[] args = new object[8] 
				{ 
					this.DesiredLuminance, this.InputLuminance, PreviewCache.UsePowerCurve, PreviewCache.HighlightRolloff, 
					PreviewCache.HighlightThresholdPercent, this.DesiredStdDev, this.InputStdDev, PreviewCache.UseLinearCurve 
				};
				return String.Format(format, args );
			}
		}
		/// <summary>
		/// This class contains data about the histogram on one image.
		/// </summary>
        public class HistogramSummary : ICloneable
        {
			/// <summary>
			/// Peak counts start at 1, matching the starting peaks that ApplyDeflickerAndMeasure
			/// gives a fresh histogram. All other figures start at zero.
			/// </summary>
			public HistogramSummary()
			{
				this.PeakLuminance  = 1;
				this.PeakColorCount = 1;
				this.MeanLuminance  = 0.0;
				this.MaxValue       = 0.0;
				this.MaxRed         = 0.0;
				this.MaxGreen       = 0.0;
				this.MaxBlue        = 0.0;
				this.StdDev         = 0.0;
				this.PixelCount     = 0;
				this.PixelRedClip   = 0;
				this.PixelGreenClip = 0;
				this.PixelBlueClip  = 0;
			}
			public ulong PeakLuminance;
			public ulong PeakColorCount;
			public double MeanLuminance;
			public double MaxValue;
			public double MaxRed;
			public double MaxBlue;
			public double MaxGreen;
			public double StdDev;
			public ulong PixelCount;
			public ulong PixelRedClip;
			public ulong PixelGreenClip;
			public ulong PixelBlueClip;
			public object Clone()
			{
				return this.MemberwiseClone();
			}
		}
		/// <summary>
		/// This class encapsulates a preview image with its histogram data
		/// and the specifications used to create the image.
		/// </summary>
		public class CacheEntry : IDisposable
		{
			public CacheEntry()
			{
				this.PreviewBitmap    = null;
				this.PreviewHistogram = null;
				this.Region           = new PreviewCache.PreviewRegion();
				this.OutputBitmap     = null;
				this.OutputHistogram  = null;
			}
			/// <summary>
			/// The output bitmap, output histogram and Settings stay null. StoreCacheEntry and
			/// SaveProcessedPreview fill them in afterwards.
			/// </summary>
			public CacheEntry(
				Bitmap                    bitmap,
				FenneRo.Histogram  histogram,
				bool                      useWeightedAverage,
				RectangleF                subRect)
			{
				this.PreviewBitmap     = bitmap;
				this.PreviewHistogram  = histogram;
				this.Region            = new PreviewCache.PreviewRegion();
				this.Region.UseWeightedAverage = useWeightedAverage;
				this.Region.SubRect    = subRect;
			}
			public void Dispose()
			{
				if (this.PreviewBitmap != null)
					this.PreviewBitmap.Dispose();
				if (this.OutputBitmap != null)
					this.OutputBitmap.Dispose();
				this.PreviewBitmap  = null;
				this.OutputBitmap   = null;
			}

			public Bitmap PreviewBitmap;
			public FenneRo.Histogram PreviewHistogram;
			public PreviewCache.PreviewRegion Region;
			public Bitmap OutputBitmap;
			public FenneRo.Histogram OutputHistogram;
			/// <summary>
			/// Parameters the output bitmap was made with. BmOutput reuses the cached output only
			/// when these equal a fresh snapshot.
			/// </summary>
			public PreviewCache.DeflickerParameters Settings;
        }

        /// <summary>
        /// Rational value kept in lowest terms. A zero numerator or denominator is stored
        /// unreduced.
        /// </summary>
        internal class Fraction
        {
            public Fraction(int numerator, int denominator)
            {
                this.numerator   = numerator;
                this.denominator = denominator;
                this.Reduce(ref this.numerator, ref this.denominator);
            }
            /// <summary>
            /// Values above int.MaxValue make Convert.ToInt32 throw OverflowException.
            /// </summary>
            public Fraction(uint numerator, uint denominator)
            {
                this.numerator   = Convert.ToInt32(numerator);
                this.denominator = Convert.ToInt32(denominator);
                this.Reduce(ref this.numerator, ref this.denominator);
            }
            public Fraction()
            {
                this.numerator = this.denominator = 0;
            }
            public string FormatWithSeparator(string separator)
            {
                if (separator == null) separator = "/";
                return this.numerator.ToString() + separator + this.denominator.ToString();
            }
            /// <summary>
            /// Rounds to two decimals and returns 0 for a zero denominator instead of dividing.
            /// Example: 1/3 gives 0.33.
            /// </summary>
            public double ToDouble()
            {
                if (this.denominator == 0) return 0;
                return System.Math.Round(Convert.ToDouble(this.numerator) /
                     Convert.ToDouble(this.denominator), 2);
            }
            /// <summary>
            /// Example: 6/8 has greatest common divisor 2 and becomes 3/4.
            /// </summary>
            private void Reduce(ref int numerator, ref int denominator)
            {
                if(numerator == 0 || denominator == 0) return;
                int gcd = this.GreatestCommonDivisor(numerator, denominator);
                numerator = numerator / gcd;
                denominator = denominator / gcd;
            }
            /// <summary>
            /// Euclid's algorithm by recursion: (6, 8) becomes (8, 6), then (6, 2), then (2, 0),
            /// giving 2.
            /// </summary>
            private int GreatestCommonDivisor(int num1, int num2)
            {
                if (num2 == 0) return num1;
                else return this.GreatestCommonDivisor(num2, num1 % num2);
            }
            int numerator;
            int denominator;
        }

        /// <summary>
        /// Width in pixels that every preview is shrunk to. A cached preview of any other width is
        /// deleted and rebuilt the next time it is loaded.
        /// </summary>
        public static int DefaultPreviewWidth            = 320;
		/// <summary>
		/// Size of the shared cache. InitializeCache raises values below 3 to 3.
		/// </summary>
		public static int CacheCapacity                  = 100;
		/// <summary>
		/// These curve settings are shared by all images and copied into each DeflickerParameters
		/// snapshot, so changing one makes PreviewValid false for outputs saved earlier.
		/// </summary>
		public static bool HighlightRolloff              = true;
		/// <summary>
		/// Percentage of the 0..255 range above which rolloff starts. For example, 99 gives level
		/// (int)(99 * 255 / 100) = 252.
		/// </summary>
		public static double HighlightThresholdPercent   = 99.0;
		public static bool UseLookupTable                = false;
		public static bool UsePowerCurve                 = false;
		public static bool UseLinearCurve                = false;
		public static string CacheFolder                 = "";
		/// <summary>
		/// Cache files are named from this prefix and the six-digit image index; index 42 gives
		/// GBD_000042 before the extension.
		/// </summary>
		public static string FilePrefix                  = "GBD_";
		public static int FileNumberDigits               = 6;
        /// <summary>
        /// A single cache for all images, keyed by file path in the cache folder. Reset creates it
        /// on the first constructor call.
        /// </summary>
        private static PreviewCache.LruCache<string, PreviewCache.CacheEntry> cache = null;

        private const int BytesPerPixel = 4;
        private const int BitsPerChannel = 8;
		private static bool firstRun = true;
		private const string NumberFormat = "0.0####";

		private string fullName;         // original filename with full path
		private string name;            // original filename without path
		private int index;
		/// <summary>
		/// Selects the .jpg cache name instead of .bmp in BmPreviewPathname. Changing it therefore
		/// changes the cache key and the disk file that every preview lookup uses.
		/// </summary>
		private bool useThumbnail;
		private FenneRo.ImageInfo info;
		private FenneRo.Keyframe keyframe;
		private System.Drawing.Size size;
		/// <summary>
		/// Output level for each input level. It is the identity after Reset and is rewritten by
		/// the lookup builders. The correction uses it only when UseLookupTable is set and a
		/// builder reported a change.
		/// </summary>
		public ulong[] LevelMap;
		/// <summary>
		/// gamma and gain are set by the lookup builders and read by the per-pixel path that runs
		/// when no lookup table is used.
		/// </summary>
		private float gamma;
		private float gain;
		private PreviewRegion region;
		private HistogramSummary histData;
		private HistogramSummary histDataOutput;
		/// <summary>
		/// Snapshot stored when the processed output was last saved; PreviewValid compares it with
		/// a fresh one.
		/// </summary>
		private DeflickerParameters previewParameters;
		private bool isRaw;
		private double exposure;
		private int colorTemp;
		private int whiteBalance;
		public DateTime CreationTime;
		public bool ImageIsRAW
		{
			get
			{
				return this.isRaw;
			}
			set
			{
				this.isRaw = value;
			}
		}
		public HistogramSummary HistDataOutput
		{
			get
			{
				return this.histDataOutput;
			}
			set
			{
				this.histDataOutput = value;
			}
		}
		public HistogramSummary HistData
		{
			get
			{
				return this.histData;
			}
			set
			{
				this.histData = value;
			}
		}
		/// <summary>
		/// Returns a clone of the cached preview, so the caller owns the result and the cache keeps
		/// its own bitmap. Lookup order is the preview key, then the thumbnail key, then disk and
		/// source files. On a miss the loaded bitmap and histograms are stored under the preview
		/// key and read back. Any exception yields null.
		/// </summary>
		public Bitmap BmPreview
		{
			get
			{
				Bitmap bitmap = null;
				try
				{
					if (this.fullName != null)
					{
						CacheEntry entry;
						bool found = PreviewCache.cache.TryGetValue(this.BmPreviewPathname, out entry);
						if (!found && this.useThumbnail)
						{
							found = PreviewCache.cache.TryGetValue( this.BmThumbnailPathname, out entry );
						}
						if ( !found )
						{
							if ( this.useThumbnail )
							{
								if ( this.isRaw )
								{
									// Copying through new Bitmap lets the file close at once,
									// because a Bitmap built from a path keeps that file open
									// until disposed. A missing or unreadable file leaves bitmap
									// null.
									try
									{
										using ( Bitmap fromFile = new Bitmap( this.BmThumbnailPathname ) )
										{
											bitmap = new Bitmap( fromFile );
										}
									}
									catch
									{
									}
								}
								else
								{
									try
									{
										using ( Bitmap fromFile = new Bitmap( this.BmThumbnailPathname ) )
										{
											bitmap = new Bitmap( fromFile );
										}
									}
									catch
									{
									}
									// Only non-RAW files fall back to the thumbnail embedded in
									// the photo's own metadata.
									if ( bitmap == null )
									{
										bitmap = this.LoadExifThumbnail( this );
									}
								}
							}
							// If still nothing was found, the source is shrunk to a full preview,
							// which LoadPreviewBitmap also saves to the preview cache path.
							if ( bitmap == null )
							{
								bitmap = this.LoadPreviewBitmap( this.useThumbnail );
							}
							Bitmap outputBitmap = this.LoadOutputBitmap();
							// StoreCacheEntry with false files the entry under BmPreviewPathname,
							// the key read back below. The cache now owns the bitmap, so the local
							// variable is cleared to keep it from being returned without a clone.
							this.StoreCacheEntry( false, bitmap, this.LoadOrComputeHistogram( bitmap ), outputBitmap, this.ComputeOutputHistogram( outputBitmap ) );
							bitmap = null;
							found = PreviewCache.cache.TryGetValue(this.BmPreviewPathname, out entry);
						}
						if ( found )
						{
							// An entry whose bitmap was disposed and nulled during a replacement
							// is refilled from disk or the source before cloning.
							if ( entry.PreviewBitmap == null )
							{
								entry.PreviewBitmap = this.LoadPreviewBitmap( this.useThumbnail );
							}
							bitmap = (Bitmap) entry.PreviewBitmap.Clone();
						}
					}
				}
				catch ( Exception )
				{
				}
				return bitmap;
			}
		}

		public FenneRo.Histogram Histogram
		{
			get
			{
				// Rebuilds the cache entry when it is missing or was made for another region, then
				// returns a clone so callers can change it freely. Any exception yields null.
				FenneRo.Histogram histogram = null;
				try
				{
					if (this.fullName != null)
					{
						CacheEntry entry;
						bool found = PreviewCache.cache.TryGetValue(this.BmPreviewPathname, out entry);
						if (!found || !entry.Region.Equals(this.region))
						{
							// Loads the full preview here even when thumbnails are in use.
							Bitmap bitmap = this.LoadPreviewBitmap(false);
							Bitmap outputBitmap = this.LoadOutputBitmap();
							this.StoreCacheEntry(false, bitmap, this.LoadOrComputeHistogram(bitmap), outputBitmap, this.ComputeOutputHistogram(outputBitmap));
							bitmap = null;
							found = PreviewCache.cache.TryGetValue(this.BmPreviewPathname, out entry);
						}
						if (found)
						{
							histogram = (FenneRo.Histogram)entry.PreviewHistogram.Clone();
						}
					}
				}
				catch (Exception)
				{
				}
				return histogram;
			}
		}

        private string FileBaseName()
        {
            // With prefix GBD_, index 42 gives GBD_000042. The index -1 set by Reset formats with
            // its sign, giving GBD_-000001.
            return string.Format("{0}{1}", FilePrefix, this.index.ToString("000000"));
        }
		public string HistPreviewPathname
		{
			get
			{
				return string.Concat( CacheFolder, Path.DirectorySeparatorChar, this.FileBaseName(), ".hist" );
			}
		}
		/// <summary>
		/// The extension follows useThumbnail: .jpg with thumbnails and .bmp without. This name
		/// doubles as the cache key, so switching modes moves all lookups to a different entry.
		/// </summary>
		public string BmPreviewPathname
		{
			get
			{
				if (this.useThumbnail)
				{
					return string.Concat( CacheFolder, Path.DirectorySeparatorChar, this.FileBaseName(), ".jpg" );
				}
				return string.Concat( CacheFolder, Path.DirectorySeparatorChar, this.FileBaseName(), ".bmp" );
			}
		}

        /// <summary>
        /// RAW files always keep the .jpg name. Other files share the preview name, so for them
        /// thumbnail and preview are one file and one cache key.
        /// </summary>
        public string BmThumbnailPathname
		{
			get
			{
				if (this.isRaw)
				{
					return string.Concat( CacheFolder, Path.DirectorySeparatorChar, this.FileBaseName(), ".jpg" );
				}
				return this.BmPreviewPathname;
			}
		}

        /// <summary>
        /// The processed output and its histogram sit next to the source preview, told apart by the
        /// -preview suffix.
        /// </summary>
        public string BmOutputPathname
		{
			get
			{
                return string.Concat( CacheFolder, Path.DirectorySeparatorChar, this.FileBaseName(), "-preview.bmp" );
			}
		}

        public string HistOutputPathname
		{
			get
			{
                return string.Concat( CacheFolder, Path.DirectorySeparatorChar, this.FileBaseName(), "-preview.hist" );
			}
		}

        /// <summary>
        /// Returns the cached output bitmap itself, not a copy, when its entry was made with the
        /// current parameters. Otherwise it returns a new bitmap loaded from disk, or null if no
        /// output has been saved.
        /// </summary>
        public Bitmap BmOutput
		{
			get
			{
				Bitmap bitmap = null;
				CacheEntry entry;
				bool found = PreviewCache.cache.TryGetValue(this.BmPreviewPathname, out entry);
				if (found)
				{
					DeflickerParameters parameters = new DeflickerParameters(this);
					// Entries stored by StoreCacheEntry and SaveProcessedPreview always carry
					// Settings, whose fields Equals has to read.
					if (parameters.Equals(entry.Settings))
					{
						bitmap = entry.OutputBitmap;
					}
					if (bitmap == null)
					{
						found = false;
					}
				}
				if (!found)
				{
					bitmap = this.LoadOutputBitmap();
				}
				return bitmap;
			}
		}
		public string FullName
		{
			get
			{
				return this.fullName;
			}
			set
			{
				this.fullName = value;
			}
		}
		public FenneRo.Histogram HistogramOutput
		{
			get
			{
				// Uses the cached output histogram regardless of the parameters it was made with.
				// Without one it loads the output file and reads or computes its histogram, which
				// is null when no output file exists.
				FenneRo.Histogram histogram = null;
				CacheEntry entry;
				bool found = PreviewCache.cache.TryGetValue(this.BmPreviewPathname, out entry);
				if (found)
				{
					histogram = entry.OutputHistogram;
				}
				if (!found || histogram == null)
				{
					Bitmap bitmapOutput = this.LoadOutputBitmap();
				    histogram = this.ComputeOutputHistogram( bitmapOutput );
					if (bitmapOutput != null)
						bitmapOutput.Dispose();
				}
				return histogram;
			}
		}

        public int Index
		{
			get
			{
				return this.index;
			}
			set
			{
				this.index = value;
			}
		}

		public 
            FenneRo.ImageInfo 
		Info
		{
			get
			{
				return this.info;
			}
			set
			{
				this.info = value;
			}
		}
		public 
            FenneRo.Keyframe
        Keyframe
		{
			get
			{
				return this.keyframe;
			}
			set
			{
				this.keyframe = value;
			}
		}
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

        /// <summary>
        /// A public getter or setter for the size of the image.
        /// </summary>
		public Size Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
			}
		}

        /// <summary>
        /// The parameters under which the preview image is maintained.
        /// </summary>
		public bool PreviewValid
		{
			get
			{
				// True only when the output .bmp exists and the parameters saved with it equal a
				// fresh snapshot. Setting true records the current snapshot; setting false stores
				// the zero-valued default snapshot.
				return File.Exists(this.BmOutputPathname) && this.previewParameters.Equals(new PreviewCache.DeflickerParameters(this));
			}
			set
			{
				if (value)
				{
					this.previewParameters = new DeflickerParameters(this);
					return;
				}
				this.previewParameters = new DeflickerParameters();
			}
		}
		public int WhiteBalance
		{
			get
			{
				return this.whiteBalance;
			}
			set
			{
				this.whiteBalance = value;
			}
		}
		public int ColorTemp
		{
			get
			{
				return this.colorTemp;
			}
			set
			{
				this.colorTemp = value;
			}
		}
		public double Exposure
		{
			get
			{
				return this.exposure;
			}
			set
			{
				this.exposure = value;
			}
		}
        /// <summary>
        /// Create the shared preview cache, holding at least three entries.
        /// </summary>
		public static void InitializeCache()
		{
			// Replaces any earlier cache with an empty one. For example, CacheCapacity 100 gives
			// 100 entries, while 1 gives 3.
			PreviewCache.cache = new PreviewCache.LruCache<string, PreviewCache.CacheEntry>(Math.Max(PreviewCache.CacheCapacity,3));
		}

		/// <summary>
		/// Reset the preview components to the specified values.
		/// </summary>
		/// <param name="isThumbnail">is this a thumbnail?</param>
        public void StoreCacheEntry(
        bool                      isThumbnail,
        Bitmap                    image,
        FenneRo.Histogram  histogram,
        Bitmap                    previewOutput,
        FenneRo.Histogram  histogramOutput)
		{
			// Builds an entry tagged with the current region and a parameter snapshot, then files
			// it under the thumbnail or preview path, replacing and disposing any entry already
			// there. The cache then owns the bitmaps passed in. Histogram figures are then copied
			// into HistData, and into HistDataOutput only when an output histogram is given, so
			// histogram must not be null.
			CacheEntry entry = new CacheEntry(image,histogram,this.region.UseWeightedAverage,this.region.SubRect);
            entry.Settings        = new DeflickerParameters(this);
			entry.OutputBitmap    = previewOutput;
			entry.OutputHistogram = histogramOutput;
			if (isThumbnail)
			{
				CacheEntry oldEntry = null;
				bool found = PreviewCache.cache.TryGetValue(this.BmThumbnailPathname, out oldEntry);
                // The old entry is removed before Add because Add throws on a duplicate key. It
                // also leaves the cache before its bitmaps are disposed, so no cached entry points
                // at freed bitmaps.
                PreviewCache.cache.Remove(this.BmThumbnailPathname);
				if (found)
				{
					if (oldEntry.OutputBitmap != null)
					{
						oldEntry.OutputBitmap.Dispose();
					}
					if (oldEntry.PreviewBitmap != null)
					{
						oldEntry.PreviewBitmap.Dispose();
					}
					oldEntry.PreviewBitmap = null;
					oldEntry.OutputBitmap = null;
				}
				PreviewCache.cache.Add(this.BmThumbnailPathname, entry);
			}
			else
			{
				CacheEntry oldEntry = null;
				bool found = PreviewCache.cache.TryGetValue(this.BmPreviewPathname, out oldEntry);
                PreviewCache.cache.Remove(this.BmPreviewPathname);
				if (found)
				{
					if (oldEntry.OutputBitmap != null)
					{
						oldEntry.OutputBitmap.Dispose();
					}
					if (oldEntry.PreviewBitmap != null)
					{
						oldEntry.PreviewBitmap.Dispose();
					}
					oldEntry.PreviewBitmap = null;
					oldEntry.OutputBitmap = null;
				}
				PreviewCache.cache.Add(this.BmPreviewPathname, entry);
			}
			this.histData.PeakLuminance  = histogram.peakLuminance;
			this.histData.PeakColorCount = histogram.peakColorCount;
			this.histData.MeanLuminance  = histogram.meanLuminance;
			this.histData.MaxValue       = histogram.maxValue;
			this.histData.MaxRed         = histogram.maxRed;
			this.histData.MaxGreen       = histogram.maxGreen;
			this.histData.MaxBlue        = histogram.maxBlue;
			this.histData.StdDev         = histogram.stdDev;
			this.histData.PixelCount     = histogram.pixelCount;
			this.histData.PixelRedClip   = histogram.pixelRedClip;
			this.histData.PixelGreenClip = histogram.pixelGreenClip;
			this.histData.PixelBlueClip  = histogram.pixelBlueClip;
			if (histogramOutput != null)
			{
				this.histDataOutput.PeakLuminance  = histogramOutput.peakLuminance;
				this.histDataOutput.PeakColorCount = histogramOutput.peakColorCount;
				this.histDataOutput.MeanLuminance  = histogramOutput.meanLuminance;
                this.histDataOutput.MaxValue       = histogramOutput.maxValue;
                this.histDataOutput.MaxRed         = histogramOutput.maxRed;
                this.histDataOutput.MaxGreen       = histogramOutput.maxGreen;
                this.histDataOutput.MaxBlue        = histogramOutput.maxBlue;
                this.histDataOutput.StdDev         = histogramOutput.stdDev;
				this.histDataOutput.PixelCount     = histogramOutput.pixelCount;
				this.histDataOutput.PixelRedClip   = histogramOutput.pixelRedClip;
				this.histDataOutput.PixelGreenClip = histogramOutput.pixelGreenClip;
				this.histDataOutput.PixelBlueClip  = histogramOutput.pixelBlueClip;
			}
		}
        private void Reset()
        {
			// Gives a new image its defaults: no file, index -1, an identity LevelMap, thumbnail
			// mode on, an empty region, empty histogram summaries, a zero-valued parameter
			// snapshot, and the shared cache created if it does not exist yet.
			this.fullName = null;
			this.name = null;
			this.index = -1;
			this.info  = null;
			this.CreationTime  = DateTime.Now;
		    this.size  = new Size (0, 0);
			this.keyframe  = new FenneRo.Keyframe();
			this.LevelMap  = new ulong[256];
			// Identity table: level i maps to i until a lookup builder rewrites it.
			for (int i = 0; i < 256; i++)
			{
				this.LevelMap[i] = (ulong)i;
			}
			if (PreviewCache.cache == null)
			{
				PreviewCache.InitializeCache();
			}
			this.useThumbnail      = true;
			this.region            = new PreviewRegion();
			this.histData          = new HistogramSummary();
			this.histDataOutput    = new HistogramSummary();
			this.previewParameters = new DeflickerParameters();
			this.isRaw             = false;
			this.colorTemp         = 5000;
			this.whiteBalance      = 0;
			this.exposure          = 0.0;
		}
		public PreviewCache()
		{
			this.Reset();
		}
		public PreviewCache(string filename, string filenameOnly)
		{
			this.Reset();
			this.fullName = filename;
			this.Name = filenameOnly;
			string extension = Path.GetExtension(filename).ToLower();
			// Marks the image as RAW from its extension alone, .cr2 or .crw in any letter case.
			// Every other file is read as an ordinary bitmap file.
			if (string.Compare(extension, ".cr2", true) == 0 || string.Compare(extension, ".crw", true) == 0) isRaw = true;
		}
		public override string ToString()
		{
			return this.fullName;
		}
		/// <summary>
		/// convert the rect to a new scaled coordinate
		/// </summary>
		/// <param name="iPixels">convert from the original size to this width</param>
		/// <returns></returns>
		public Rectangle ScaleRectangle(Rectangle original, int iPixels)
		{
			// A width of zero means the size is not known yet, so an empty rectangle is returned
			// instead of dividing by zero.
			if (this.size.Width <= 0)
			{
				return new Rectangle(0, 0, 0, 0);
			}
			// One factor taken from the width ratio scales both axes, and the results are
			// truncated. Example: image width 4000 and 320 pixels give 0.08, so (1000, 500, 2000,
			// 1000) becomes (80, 40, 160, 80).
			float scale = (float)iPixels / this.size.Width;
			return new Rectangle((int)(scale * original.Left), (int)(scale * original.Top), (int)(scale * original.Width), (int)(scale * original.Height));
		}

        /// <summary>
        /// Little-endian: the first byte is least significant, so {16, 0, 0, 0} gives 16 and {0, 1,
        /// 0, 0} gives 256. Any length other than four gives 0.
        /// </summary>
        private static int ToInt32(byte[] arr)
        {
            if (arr.Length != 4) return 0;
            return arr[3] << 24 | arr[2] << 16 | arr[1] << 8 | arr[0];
        }
        /// <summary>
        /// Uses the same byte order, but the shifted value is an int. A top byte of 0x80 or more
        /// makes it negative, and Convert.ToUInt32 then throws OverflowException.
        /// </summary>
        private static uint ToUInt32(byte[] arr)
        {
            if (arr.Length != 4) return 0;
            return
                Convert.ToUInt32(arr[3] << 24 | arr[2] << 16 | arr[1] << 8 | arr[0]);
        }
        /// <summary>
        /// Two-byte little-endian value. Any other length gives 0, so an item holding several
        /// values reads as 0.
        /// </summary>
        private static uint ToUInt16(byte[] arr)
        {
            if (arr.Length != 2) return 0;
            return Convert.ToUInt16(arr[1] << 8 | arr[0]);
        }
		/// <summary>
		/// Convert a PropertyItem data bundle to a sensible value.
		/// </summary>
		/// <param name="propitem">The data bundle</param>
		/// <param name="val">a numeric value or NaN</param>
		/// <returns>the string value</returns>
        private static string FormatPropertyItem(PropertyItem propitem, out double val)
        {
            // Switches on the PropertyItem type code, which follows the EXIF encodings: 1 byte, 2
            // ASCII, 3 16-bit, 4 32-bit unsigned, 5 unsigned rational, 7 undefined, 9 32-bit
            // signed and 10 signed rational. val is set only for numeric types and stays 0 for
            // text, bytes and undefined data. Unknown type codes return an empty string.
            val = 0;
            Encoding encoding  =  Encoding.ASCII;
            String text = "";
            if( propitem.Type == 1 )
            {
                // Only the first byte is shown, whatever the item's length.
                text = propitem.Value[0].ToString();
            }
            else if( propitem.Type == 2 )
            {
                // ASCII items usually end in a zero byte, which GetString keeps in the returned
                // text.
                text = encoding.GetString( propitem.Value );
            }
            else if( propitem.Type == 3 )
            {
                // Enumerated tags get a text label and keep the raw number in val. Any other
                // 16-bit tag shows the number itself.
                switch( propitem.Id )
                {
                    // ISO
                    case 34855:
                        text = ToUInt16( propitem.Value ).ToString();
                        val = ToUInt16( propitem.Value );
                        break;
                    case 41495:
                        switch( ToUInt16( propitem.Value ) )
                        {
                            case 1 : text = "Not defined"; break;
                            case 2 : text = "One-chip color area sensor"; break;
                            case 3 : text = "Two-chip color area sensor"; break;
                            case 4 : text = "Three-chip color area sensor"; break;
                            case 5 : text = "Color sequential area sensor"; break;
                            case 7 : text = "Trilinear sensor";  break;
                            case 8 : text = "Color sequential linear sensor";  break;
                            default : text = " reserved"; break;
                        }
                        val = ToUInt16( propitem.Value );
                        break;
                    case 34850:
                        switch( ToUInt16( propitem.Value ) )
                        {
                            case 0 : text = "Not defined"; break;
                            case 1 : text = "Manual"; break;
                            case 2 : text = "Normal program"; break;
                            case 3 : text = "Aperture priority"; break;
                            case 4 : text = "Shutter priority"; break;
                            case 5 : text = "Creative program (biased toward depth of field)"; break;
                            case 6 : text = "Action program (biased toward fast shutter speed)"; break;
                            case 7 : text = "Portrait mode (for closeup photos with the background out of focus)"; break;
                            case 8 : text = "Landscape mode (for landscape photos with the background in focus)"; break;
                            default : text = "reserved"; break;
                        }
                        val = ToUInt16( propitem.Value );
                        break;
                    case 37383:
                        switch( ToUInt16( propitem.Value ) )
                        {
                            case 0:   text = "unknown";                 break;
                            case 1:   text = "Average";                 break;
                            case 2:   text = "CenterWeightedAverage";   break;
                            case 3:   text = "Spot";					break;
                            case 4:   text = "MultiSpot";				break;
                            case 5:   text = "Pattern";					break;
                            case 6:   text = "Partial";					break;
                            case 255: text = "Other";					break;
                            default : text = "reserved";				break;
                        }
                        val = ToUInt16( propitem.Value );
                        break;
                    case 37384:
                        switch( ToUInt16( propitem.Value ) )
                        {
                            case 0:   text = "unknown";                 break;
                            case 1:   text = "Daylight";				break;
                            case 2:   text = "Fluorescent";				break;
                            case 3:   text = "Tungsten";				break;
                            case 17:  text = "Standard light A";		break;
                            case 18:  text = "Standard light B";		break;
                            case 19:  text = "Standard light C";		break;
                            case 20:  text = "D55";						break;
                            case 21:  text = "D65";						break;
                            case 22:  text = "D75";						break;
                            case 255: text = "other";					break;
                            default : text = "reserved";				break;
                        }
                        val = ToUInt16( propitem.Value );
                        break;
                    case 37385:
                        switch( ToUInt16( propitem.Value ) )
                        {
                            case 0:  text = "Flash did not fire";		break;
                            case 1:  text = "Flash fired";				break;
                            case 5:  text = "Strobe return light not detected";	break;
                            case 7:  text = "Strobe return light detected";	break;
                            default: text = "reserved";					break;
                        }
                        val = ToUInt16( propitem.Value );
                        break;
                    default:
                        text = ToUInt16( propitem.Value ).ToString();
                        val = ToUInt16( propitem.Value );
                        break;
                }
            }
            else if( propitem.Type == 4 )
            {
                text = ToUInt32( propitem.Value ).ToString(); 
                val = ToUInt32( propitem.Value );
            }
            else if( propitem.Type == 5 )
            {
                // A rational holds the numerator followed by the denominator, so the data is split
                // in half; a single value has Len 8 and four bytes per half. Longer items give
                // halves that the converters reject, so they read as 0/0 with val 0.
                byte[] nuByte  = new byte[propitem.Len / 2];
                byte[] deByte = new byte[propitem.Len / 2];
                Array.Copy( propitem.Value, 0, nuByte, 0, propitem.Len / 2 );
                Array.Copy( propitem.Value, propitem.Len / 2, deByte, 0, propitem.Len / 2 );
                uint nu  = ToUInt32( nuByte );
                uint de  = ToUInt32( deByte );
                Fraction rational = new Fraction( nu, de );
                val = rational.ToDouble();

                switch( propitem.Id )
                {
                    // Value v is shown as f/ followed by the square root of 2 raised to v, rounded
                    // to one decimal: v = 4 gives f/4.
                    case 37378:
                        text = "f/" + Math.Round( Math.Pow( Math.Sqrt(2),rational.ToDouble() ),1).ToString();
                        break;
                    case 37386:
                        text = rational.ToDouble().ToString();
                        break;
                    case 33434:
                        text = rational.ToDouble().ToString();
                        break;
                    case 33437:
                        text =  "f/" + rational.ToDouble().ToString();
                        break;
                    // Any other rational shows its reduced fraction; for example, 10/20 gives 1/2.
                    default:
                        text = rational.FormatWithSeparator("/");
                        break;
                }
            }
            else if( propitem.Type == 7 )
            {
                // Undefined data is interpreted for two tags by its first byte; every other tag
                // prints a dash.
                switch( propitem.Id )
                {
                    case 41728:
                        if( 0x03 == propitem.Value[0] ) text = "DSC";
                        else text = "reserved";
                        break;

                    case 41729:
                        if( 0x01 == propitem.Value[0] )
                            text = "A directly photographed image";
                        else
                            text = "Not a directly photographed image";
                        break;

                    default:
                        text = "-";
                        break;
                }
            }
            else if( propitem.Type == 9 )
            {
                text = ToInt32( propitem.Value ).ToString();
                val = ToInt32( propitem.Value );
            }
            else if( propitem.Type == 10 )
            {
                // Signed rational, split into numerator and denominator the same way as the
                // unsigned case.
                byte[] nuByte = new byte[propitem.Len / 2];
                byte[] deByte = new byte[propitem.Len / 2];
                Array.Copy( propitem.Value, 0, nuByte, 0, propitem.Len / 2 );
                Array.Copy( propitem.Value, propitem.Len / 2, deByte, 0, propitem.Len / 2 );
                int nu = ToInt32( nuByte );
                int de = ToInt32( deByte );
                Fraction rational = new Fraction( nu, de );
                val = rational.ToDouble();

                switch( propitem.Id )
                {
                    // Value v is shown as 1/ followed by 2 raised to v, rounded: v = 7 gives
                    // 1/128.
                    case 37377:
                        text = "1/" + Math.Round( Math.Pow( 2,rational.ToDouble() ),0).ToString();
                        break;
                    case 37379:
                        text = Math.Round(rational.ToDouble(),4).ToString();
                        break;
                    default:
                        text = rational.FormatWithSeparator("/");
                        break;
                }
            }
            return text;
        }

		/// <summary>
		/// Read the image's size and exposure data from its file and
		/// return the thumbnail embedded in it, if any.
		/// </summary>
		/// <param name="image">the image to read</param>
		/// <returns>the embedded thumbnail or null</returns>
		private Bitmap LoadExifThumbnail(PreviewCache image)
		{
			Bitmap bitmap = null;
			// Creates the image's info record on first use so the values read below have somewhere
			// to go.
			if (image.Info == null)
			{
				image.Info = new FenneRo.ImageInfo();
				image.Info.fileName       = String.Copy( image.Name );
				image.Info.interleaveIndex= 1;
				image.Info.imageNumber    = image.Index;
			}
			try
			{
				using (FileStream fileStream = new FileStream(image.FullName, FileMode.Open))
				{
					// Decodes with embedded color management and without validating the image
					// data. The header alone supplies the size and the property list used below.
					using (Image photo = Image.FromStream(fileStream,true,false))
					{
						image.Size = new Size(photo.Width, photo.Height);
						// A field counts as unfilled when it is empty or just "?", so values
						// already known are never overwritten.
						bool fillTv  = image.Info.Tv.Length == 0 || String.Compare(image.Info.Tv,"?",true) == 0;
						bool fillAv  = image.Info.Av.Length == 0 || String.Compare(image.Info.Av,"?",true) == 0;
						bool fillISO = image.Info.ISO.Length == 0 || String.Compare(image.Info.ISO,"?",true) == 0;
						double val = 0.0;
						foreach (PropertyItem propitem in photo.PropertyItems)
						{
							if( fillTv && propitem.Id == 33434 )
							{
								image.Info.Tv      = PreviewCache.FormatPropertyItem( propitem,out val );
								image.Info.TvValue = val;
								continue;
							}
							if( fillAv && propitem.Id == 33437 )
							{
								image.Info.Av      = PreviewCache.FormatPropertyItem( propitem, out val );
								image.Info.AvValue = val;
								continue;
							}
							// There is no continue here, so the item is also tested against the
							// later tags, none of which share its id.
							if( image.Info.ExpComp.Length == 0 && propitem.Id == 37380 )
							{
								image.Info.ExpComp      = PreviewCache.FormatPropertyItem( propitem, out val );
								image.Info.ExpCompValue = val;
							}
							if( fillISO && propitem.Id == 34855 )
							{
								image.Info.ISO      = PreviewCache.FormatPropertyItem( propitem, out val );
								image.Info.ISOValue = val;
								continue;
							}
							if( image.Info.WB.Length == 0 && propitem.Id == 37384 )
							{
								image.Info.WB = PreviewCache.FormatPropertyItem( propitem, out val );
								continue;
							}
							
							// the image is included in the data
							if( propitem.Id == 0x501B )
							{
								// The embedded image is cut to the full photo's aspect ratio and
								// centred vertically. Example: a 160x120 thumbnail of a 3000x2000
								// photo gives height 160*2000/3000 = 106 and y = (120 - 106) / 2 =
								// 7.
								Bitmap returnIt = (Bitmap) Image.FromStream( new MemoryStream( propitem.Value ) );
								// this thumbnail's size
								int width  = returnIt.Width;
								// the aspect ratio
								int height = width * photo.Height / photo.Width;
								// horizontal offset
								int x = 0;
								// vertical center
								int y  = (returnIt.Height - height) / 2;
								// the rectangle to store this image
								Rectangle rect = new Rectangle(x, y, width, height);
								// 'clone' the viewable area of the image as a ...thumbnail
								bitmap = (Bitmap) returnIt.Clone(rect, PixelFormat.Format32bppRgb);
								// throw away the last method's full-sized image
								returnIt.Dispose();
							}
						}

						// Both timestamps take the object's CreationTime, which Reset set when the
						// object was built.
						image.Info.timeShutterReleaseSent = image.CreationTime;
						image.Info.timeDownloadCompleted  = image.CreationTime;
					}
				}
			}
			catch
			{
			}
			// Any failure returns null, but Size and any info fields read before the failure stay
			// set.
			return bitmap;
		}
		/// <summary>
		/// Scale an arbitrary bitmap to the specified width (the aspect ratio is unchanged).
		/// </summary>
		/// <param name="input">the source bitmap</param>
		/// <param name="width">the width for the new bitmap</param>
		/// <returns>a resized bitmap</returns>
		public Bitmap ResizeBitmap(Bitmap input, int width)
		{
			Bitmap bitmap;
			// The height follows the aspect ratio using integer division and is then rounded down
			// to an even number: a 1000x667 input at width 320 gives 213, then 106, then 212.
			// Speed-oriented drawing settings are used, and the caller owns the returned bitmap.
			int height    = width * input.Height / input.Width;
			height        = height / 2;
			height        = 2 * height;
			bitmap        = new Bitmap(width, height);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.SmoothingMode     = SmoothingMode.HighSpeed;
			graphics.InterpolationMode = InterpolationMode.Low;
			graphics.CompositingQuality= CompositingQuality.HighSpeed;
			graphics.DrawImage (input,0,0,width,height );
			graphics.Dispose();
			return bitmap;
		}
        /// <summary>
        /// Load the processed preview bitmap from its file.
        /// </summary>
        /// <returns>the bitmap or null</returns>
		public Bitmap LoadOutputBitmap()
		{
			Bitmap returnBitmap = null;

            try
            {
				// A missing or unreadable file yields null. The copy lets the file handle close
				// immediately instead of staying open for the bitmap's lifetime.
				using (Bitmap bitmap = new Bitmap( this.BmOutputPathname ))
				{
					returnBitmap = new Bitmap( bitmap );
				}
            }
            catch
            {
            }

            return returnBitmap;
		}
		/// <summary>
		/// Save a thumbnail version of a bitmap.
		/// </summary>
		/// <param name="inputBitmap">the bitmap to save</param>
		public void SaveThumbnail(Bitmap inputBitmap)
		{
			using (Bitmap outputBitmap = this.ResizeBitmap(inputBitmap, width:320) )
			{
			    // Saved as JPEG at the thumbnail path. For RAW files that is the .jpg name; for
			    // other files it is the current preview name.
			    outputBitmap.Save(this.BmThumbnailPathname, ImageFormat.Jpeg);
			}
		}
		/// <summary>
		/// Create a bitmap for the preview that we will use.  If it exists already we'll
		/// use that instead unless its width differs from the preview width.
		/// </summary>
		/// <param name="isImageRAW">is the image RAW</param>
		/// <returns>the new bitmap</returns>
		public Bitmap LoadPreviewBitmap(bool isImageRAW)
		{
			Bitmap bitmap = null;
			try
			{
				bool loaded = false;
				// A cached preview is reused only if it loads and is exactly DefaultPreviewWidth
				// pixels wide, so changing that setting rebuilds every preview on its next use.
				if( CacheFolder != null)
				{
					try
					{
						using ( Bitmap fromFile = new Bitmap(this.BmPreviewPathname) )
						{
							bitmap = new Bitmap(fromFile);
						}
						loaded = true;
					}
					catch (Exception)
					{
					}
				}

				if( bitmap == null || bitmap.Width != PreviewCache.DefaultPreviewWidth)
				{
					// A cached file of the wrong width is disposed and deleted so the rebuilt one
					// can replace it; failures here are ignored.
					if(loaded)
					{
						try
						{
							bitmap.Dispose();
							File.Delete(this.BmPreviewPathname);
						}
						catch
						{
						}
					}
                    if( this.isRaw )// the image is RAW
                    {
						// The RAW loader receives the caller's flag. PreviewWidth is recorded in
						// the keyframe, which makes it part of DeflickerParameters.
						bitmap       = CanonSdk.LoadBitmap(this, isImageRAW, PreviewCache.DefaultPreviewWidth);
						this.keyframe.PreviewWidth = PreviewCache.DefaultPreviewWidth;
					}
					else // generic image files
					{
						using (Bitmap source = new Bitmap(this.fullName) )
						{
							// Size records the source photo's full dimensions, which
							// ScaleRectangle divides by.
							this.Size    = new Size(source.Width, source.Height);
							bitmap       = this.ResizeBitmap(source, PreviewCache.DefaultPreviewWidth);
							this.keyframe.PreviewWidth = PreviewCache.DefaultPreviewWidth;
						}
					}
					if(CacheFolder != null)
					{
						try
						{
							// Written in BMP format under BmPreviewPathname, whose extension
							// depends on useThumbnail. A failed save still returns the bitmap.
							bitmap.Save(this.BmPreviewPathname, ImageFormat.Bmp);
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
			// Any other failure returns whatever bitmap exists at that point, which may be null.
			return bitmap;
		}
		private static XmlReaderSettings CreateReaderSettings()
		{
			// DTDs are prohibited and no resolver is set, so a .hist file containing a DTD fails
			// to deserialize. Callers catch that failure and treat the file as absent.
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			return settings;
		}
		public FenneRo.Histogram LoadOrComputeHistogram(Bitmap outputBitmap)
		{
			// Reads the preview's .hist file and keeps it when its rectangle and weighting match
			// the current region; otherwise it computes the histogram from the bitmap passed in.
			// Both paths copy the mean into Info. The file is written only when useThumbnail is
			// off, so thumbnail histograms are never saved.
			bool useWeightedAverage = this.region.UseWeightedAverage;
			var histogram     = new FenneRo.Histogram();
			RectangleF rectangle = this.region.SubRect;
			bool loaded       = false;
			FileStream      fileStream    = null;
			
			// deserilize the file for the previously computed histogram
			if (PreviewCache.CacheFolder != null)
			{
				try
				{
					fileStream = File.OpenRead(this.HistPreviewPathname);
					var serializer = new XmlSerializer(typeof(FenneRo.Histogram),"http://www.imagetools.example" );
					histogram = (FenneRo.Histogram) serializer.Deserialize( XmlReader.Create( fileStream, PreviewCache.CreateReaderSettings() ) );
					loaded = true;
					this.Info.MeanLuminance = histogram.meanLuminance;
				}
				catch (Exception)
				{
				}
				finally
				{
					if(fileStream != null)
					{
						fileStream.Close();
					}
				}
			}

			// recompute the histogram if it hasn't been computed previously or 
            // the settings change
			if (!loaded || histogram.subRect != rectangle || histogram.useWeightedAverage != useWeightedAverage)
			{
				histogram.CalculateImageHistogram (outputBitmap, rectangle, useWeightedAverage);
				histogram.useWeightedAverage = useWeightedAverage;
				histogram.subRect            = rectangle;
				if (this.info == null)
				{
					this.info = new FenneRo.ImageInfo();
				}
				this.Info.MeanLuminance = histogram.meanLuminance;
				if (!this.useThumbnail)
				{
					try
					{
						fileStream = File.Create(this.HistPreviewPathname);
						var serializer = new XmlSerializer(typeof(FenneRo.Histogram),"http://www.imagetools.example" );
						serializer.Serialize( fileStream, histogram );
					}
					catch
					{
					}
					finally
					{
						if(fileStream != null)
						{
							fileStream.Close();
						}
					}
				}
			}
			return histogram;
		}
		/// <summary>
		/// Compute the histogram on a bitmap.
		/// </summary>
		/// <param name="inputBitmap">the bitmap supplied</param>
		/// <returns>the computed histogram</returns>
		public FenneRo.Histogram ComputeOutputHistogram(Bitmap inputBitmap)
		{
			FenneRo.Histogram histogram = null;
			// Null input, such as when no output file exists, gives a null histogram. The cached
			// .hist file is reused when its region and weighting match. Unlike the preview
			// histogram, a recomputed one is always written back.
			if (inputBitmap != null)
			{
				histogram = new FenneRo.Histogram();
				bool useWeightedAverage = this.region.UseWeightedAverage;
				RectangleF rectangle    = this.region.SubRect;
				bool loaded          = false;
				FileStream fileStream       = null;
				if (PreviewCache.CacheFolder != null)
				{
					try
					{
						fileStream = File.OpenRead(this.HistOutputPathname);
						var serializer = new XmlSerializer(typeof(FenneRo.Histogram),"http://www.imagetools.example" );
						histogram = (FenneRo.Histogram) serializer.Deserialize( XmlReader.Create( fileStream, PreviewCache.CreateReaderSettings() ) );
						loaded = true;
					}
					catch
					{
					}
					finally
					{
						if(fileStream != null)
						{
							fileStream.Close();
						}
					}
				}
				if (!loaded || histogram.subRect != rectangle || histogram.useWeightedAverage != useWeightedAverage)
				{
					histogram.CalculateImageHistogram (inputBitmap, rectangle, useWeightedAverage);
					histogram.useWeightedAverage = useWeightedAverage;
					histogram.subRect            = rectangle;
					try
					{
						fileStream = File.Create(this.HistOutputPathname);
						var serializer = new XmlSerializer(typeof(FenneRo.Histogram),"http://www.imagetools.example");
						serializer.Serialize( fileStream, histogram );
					}
					catch
					{
					}
					finally
					{
						if(fileStream != null)
						{
							fileStream.Close();
						}
					}
				}
			}
			return histogram;
		}
		/// <summary>
		/// Check to see if the preview view preview image are still valid.
		/// </summary>
		/// <param name="isThumbnail">is the image a thumbnail?</param>
		/// <param name="isImageRAW">is the original image a raw image?</param>
		/// <param name="useWeightedAverage">use a weighted average for brightness calculations</param>
		/// <param name="rect">the rectangle for the analysis in the image</param>
		/// <returns>has the image been created?</returns>
		public bool UpdatePreview(bool isThumbnail, bool isImageRAW, bool useWeightedAverage, RectangleF rect)
		{
			// The region is set first because BmPreview and LoadOrComputeHistogram read it when
			// they rebuild or check histograms.
			this.region.UseWeightedAverage = useWeightedAverage;
			this.region.SubRect            = rect;
			var histogram = new FenneRo.Histogram();
			// BmPreview may already load and cache a preview. When it yields nothing, a RAW file
			// is loaded directly and other files fall back to their embedded thumbnail.
			Bitmap bitmap = this.BmPreview;
			if ( bitmap == null )
			{
				if ( this.isRaw ) // Use the raw file
				{
					bitmap = CanonSdk.LoadBitmap( this, true, PreviewCache.DefaultPreviewWidth);
				}
				else // Use the normal files
				{
					bitmap = this.LoadExifThumbnail( this );
				}
			}
			// Thumbnail mode saves a 320-pixel JPEG once and keeps the bitmap obtained above.
			if (isThumbnail && bitmap != null)
			{
				this.useThumbnail = true;
				if(!File.Exists(this.BmThumbnailPathname))
				{
					this.SaveThumbnail( bitmap );
				}
			}
			else
			{
				// Only a RAW file requested without the RAW flag keeps thumbnail naming. Ordinary
				// files always switch to the .bmp preview here.
				this.useThumbnail = this.isRaw && !isImageRAW;
				if (bitmap != null)
					bitmap.Dispose();
				bitmap  = this.LoadPreviewBitmap(this.useThumbnail);
				// Size is taken from the preview only when none was recorded, in which case
				// ScaleRectangle later scales against the preview width.
				if (bitmap != null && this.size.Width == 0)
				{
					this.Size = new Size(bitmap.Width, bitmap.Height);
				}
			}
			if (bitmap != null)
			{
				histogram = this.LoadOrComputeHistogram(bitmap);
			}
			if (bitmap != null)
			{
				// The outputs are passed as null, so HistDataOutput keeps its previous values
				// while HistData takes the new histogram.
				this.StoreCacheEntry (this.useThumbnail, bitmap, histogram, null, null);
			}
			// True when a bitmap was obtained and cached.
			return !(bitmap == null);
		}
		public static void DrawTrialWatermark(Bitmap bitmap)
		{
			Graphics graphics = Graphics.FromImage(bitmap);
			string s = "GalbeRa Free Trial";
			float fontSize = 96f;
			Font font;
			SizeF sizeF;
			// Shrinks the font until the text fits within three quarters of the bitmap width,
			// removing a tenth of the size per step but at least one point: 96 becomes 86.4, then
			// 77.76, and so on. The text is then centred and drawn in white at alpha 64 out of 255
			// directly onto the bitmap.
			do
			{
				fontSize -= Math.Max(1f, fontSize / 10f);
				font = new Font("Tahoma", fontSize);
				sizeF = graphics.MeasureString(s, font);
			}
			while (sizeF.Width > bitmap.Width * 3 / 4);
			float x = (bitmap.Width - sizeF.Width) / 2f;
			float y = (bitmap.Height - sizeF.Height) / 2f;
			graphics.DrawString(s, font, new SolidBrush(Color.FromArgb(64, 255, 255, 255)), new PointF(x, y));
		}
		/// <summary>
		/// This method will check the preview settings to determine
		/// if the operation needs to be performed again with these settings.
		/// </summary>
		/// <param name="lightSpot">the settings to use</param>
		/// <param name="includeOverlayText">overlay the text onto the image</param>
		/// <param name="project">the project whose setup decides on the info overlay</param>
		/// <param name="mainForm">the form that draws the info overlay</param>
		public void SaveProcessedPreview(RectangleF lightSpot, bool includeOverlayText, Project.Proj project, MainForm mainForm)
		{
			// Nothing is redone while PreviewValid holds, but the keyframe is still marked valid
			// at the end.
			if (!this.PreviewValid)
			{
				Bitmap previewOutputBitmap    = null;
				var outputHistogram        = new FenneRo.Histogram();
				Bitmap bmPreview       = this.BmPreview;
				FenneRo.Histogram histogram = this.Histogram;
				// The correction works on a copy, so the cached preview stays uncorrected.
				previewOutputBitmap        = new Bitmap(bmPreview);
				// Correction is skipped for NOCHANGE, for SHIFT when both mean and deviation
				// already match, and for any method whose input and desired means are equal. In
				// those cases the copied input histogram and the input figures are used as the
				// output figures.
				bool apply              = true;
				if (this.keyframe.Method == FenneRo.Keyframe.DeflickerMethod.NOCHANGE)
				{
					apply = false;
				}
				else if (this.keyframe.Method == FenneRo.Keyframe.DeflickerMethod.SHIFT && this.keyframe.InputLuminance == this.keyframe.DesiredLuminance && this.keyframe.InputStdDev == this.keyframe.DesiredStdDev )
				{
					apply = false;
				}
				else if (this.keyframe.InputLuminance == this.keyframe.DesiredLuminance)
				{
					apply = false;
				}
				if (apply)
				{
					// Passing true makes the correction pass also rebuild outputHistogram and the
					// keyframe's output mean and deviation.
					this.ApplyDeflickerAndMeasure(previewOutputBitmap, lightSpot, this.region.UseWeightedAverage, outputHistogram, true);
				}
				else
				{
                    outputHistogram = (FenneRo.Histogram) histogram.Clone();
					this.keyframe.OutputLuminance = this.keyframe.InputLuminance;
					this.keyframe.OutputStdDev    = this.keyframe.InputStdDev;
				}
				// Overlays are drawn after measuring, so the saved histogram does not include the
				// watermark or the settings text.
				if (includeOverlayText)
				{
					PreviewCache.DrawTrialWatermark(previewOutputBitmap);
				}
				if (project.Setup.OverlayInfo)
				{
					mainForm.DrawSettingsOverlay( this, previewOutputBitmap );
				}

				try
				{
					// A failure saving the bitmap beeps and skips the histogram file. Errors while
					// writing the histogram file are ignored.
					previewOutputBitmap.Save(this.BmOutputPathname, ImageFormat.Bmp);
					FileStream fileStream   = null;
					try
					{
						// The old histogram file is deleted before the new one is created, and the
						// finally block writes the new one even when the delete fails.
						File.Delete(this.HistOutputPathname);
					}
					catch
					{
					}
					finally
					{
						try
						{
							fileStream = File.Create(this.HistOutputPathname);
							var serializer = new XmlSerializer(typeof( FenneRo.Histogram ),"http://www.imagetools.example");
							serializer.Serialize( fileStream, outputHistogram );
						}
						catch
						{
						}
						finally
						{
							if(fileStream != null)
							{
								fileStream.Close();
							}
						}
					}
				}
				catch
				{
					SystemSounds.Beep.Play();
				}
				CacheEntry entry;
				// A new entry is built only when the preview is not already cached under this key.
				bool cached = PreviewCache.cache.TryGetValue(this.BmPreviewPathname, out entry);
				if (!cached)
				{
					entry         = new CacheEntry(bmPreview, histogram, this.region.UseWeightedAverage, lightSpot);
				}
				CacheEntry oldEntry   = null;
				bool found = PreviewCache.cache.TryGetValue(this.BmPreviewPathname, out oldEntry);
				// The entry is removed and added again so that Add, which rejects duplicates,
				// succeeds and the key becomes the newest in the cache.
				PreviewCache.cache.Remove(this.BmPreviewPathname);
				if (found)
				{
					if (oldEntry.OutputBitmap != null)
						oldEntry.OutputBitmap.Dispose();
					if (oldEntry.PreviewBitmap != null)
						oldEntry.PreviewBitmap.Dispose();
					oldEntry.PreviewBitmap = null;
					oldEntry.OutputBitmap = null;
					entry.PreviewBitmap  = bmPreview;
				}
				// Set after the old bitmaps are released, since a cached entry is oldEntry itself.
				entry.OutputBitmap    = previewOutputBitmap;
				entry.OutputHistogram = outputHistogram;
				entry.Settings        = new DeflickerParameters(this);
				PreviewCache.cache.Add(this.BmPreviewPathname, entry);
				// Records the snapshot the saved output was made with, which PreviewValid compares
				// against later.
				this.previewParameters = new DeflickerParameters(this);
			}
			this.keyframe.ValidPreview = true;
		}
		/// <summary>
		/// Find the correction profile for the output images from this input
		/// image.  Return true if the profile has been changed.
		/// </summary>
		private bool BuildLinearLookup()
		{
			// A gamma below 0.01 makes the per-pixel path scale by the mean ratio, as this
			// table does.
			this.gamma = 0f;
			this.gain = 1f;
			
            // Threshold level where rolloff begins: 99 percent gives (int)(252.45) = 252.
            int threshold = (int)(PreviewCache.HighlightThresholdPercent * 255.0 / 100.0);
			double lastScaled = 0.0;
			// Needs a positive measured mean and an actual change. Otherwise the table is left as
			// it was, gain stays 1, and false is returned.
			if (this.keyframe.InputLuminance > 0.0 && this.keyframe.DesiredLuminance != this.keyframe.InputLuminance)
			{
				this.gain = (float)this.keyframe.DesiredLuminance / (float)this.keyframe.InputLuminance;
				for (int j = 0; j <= 255; j++)
				{
					double level;
					// Below the threshold each level is scaled by gain. Above it, the curve runs
					// in a straight line from the last scaled value to 255.5 at level 255.
					// Example: input 125 and desired 100 give gain 0.8, so level 252 maps to 201.6
					// and then 202, level 253 to 201.6 + 53.9/3 ≈ 219.6 and then 220, and level
					// 255 to 255.5, clamped to 255.
					if (!PreviewCache.HighlightRolloff || j <= threshold)
					{
						level = j * (double)this.gain;
						lastScaled = level;
					}
					else
					{
						level = lastScaled + (j - threshold) * (255.5 - lastScaled) / (255 - threshold);
					}
					// Rounds to the nearest whole level and clamps to 0..255 before storing.
					int rounded = (int)(level + 0.5);
					if (rounded < 0)
					{
						rounded = 0;
					}
					else if (rounded > 255)
					{
						rounded = 255;
					}
					this.LevelMap[j] = (ulong)rounded;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Find the correction profile for the output images from this input
		/// image using gamma instead of linear correction.  Return true if the
		/// profile has been changed.
		/// </summary>
		public bool BuildPowerLookup()
		{
			this.gamma          = 1f;
			// gain is set only when a change is needed; otherwise it keeps whatever value it had
			// before.
			if (this.keyframe.InputLuminance > 0.0 && this.keyframe.DesiredLuminance != this.keyframe.InputLuminance)
			{
				this.gain    = (float)this.keyframe.DesiredLuminance / (float)this.keyframe.InputLuminance;
				float inputLuminance   = (float)this.keyframe.InputLuminance;
				float desiredLuminance = (float)this.keyframe.DesiredLuminance;
				// The exponent maps the measured mean onto the desired one. With input 64 and
				// desired 128, log2(64/255) ≈ -1.994 and log2(128/255) ≈ -0.994 give gamma ≈
				// 2.006, so level 64 becomes 255 * (64/255)^(1/2.006) ≈ 128.
				float inputLog   = (float)Math.Log(inputLuminance / 255f, 2.0);
				float desiredLog = (float)Math.Log(desiredLuminance / 255f, 2.0);
				this.gamma   = inputLog / desiredLog;
				float exponent = 1f / this.gamma;
				for (int j = 0; j <= 255; j++)
				{
					// An exception for one level leaves that level's earlier table entry in place.
					try
					{
						double level = Math.Pow(j / 255.0, exponent) * 255.0;
						int rounded  = (int)(level + 0.5);
						if (rounded < 0)
						{
							rounded  = 0;
						}
						else if (rounded > 255)
						{
							rounded  = 255;
						}
						this.LevelMap[j]  = (ulong)rounded;
					}
					catch
					{
					}
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Find the correction profile for the output images from this input
		/// image using standard deviation and means instead of linear correction.  Return true if the
		/// profile has been changed.
		/// </summary>
		private bool BuildStdDevLookup()
		{
			this.gamma = 1f;
			this.gain  = 1f;
			int threshold = (int)(PreviewCache.HighlightThresholdPercent * 255.0 / 100.0);
			double lastScaled = 0.0;
			if (this.keyframe.InputLuminance > 0.0 && this.keyframe.DesiredLuminance != this.keyframe.InputLuminance)
			{
				// gain here holds the difference between the means; the table itself uses the
				// deviation ratio.
				this.gain     = (float)this.keyframe.DesiredLuminance - (float)this.keyframe.InputLuminance;
				double spreadRatio = 1.0;
				// A zero measured deviation keeps the ratio at 1, which makes the curve a plain
				// shift.
				if (this.keyframe.InputStdDev > 0.0)
				{
					spreadRatio = this.keyframe.DesiredStdDev / this.keyframe.InputStdDev;
				}
				for (int i = 0; i <= 255; i++)
				{
					double level;
					if (!PreviewCache.HighlightRolloff || i <= threshold)
					{
						// Shifts and stretches levels around the means. Example: input mean 100,
						// desired 120 and deviations 20 and 30 give ratio 1.5, so 100 maps to 120,
						// 80 to 90, and 0 to -30, clamped to 0. Above the threshold the same
						// rolloff as the linear table applies.
						level = spreadRatio * (i - this.keyframe.InputLuminance) + this.keyframe.DesiredLuminance;
						lastScaled = level;
					}
					else
					{
						level = lastScaled + (i - threshold) * (255.5 - lastScaled) / (255 - threshold);
					}
					int rounded = (int)(level + 0.5);
					if (rounded < 0)
					{
						rounded = 0;
					}
					else if (rounded > 255)
					{
						rounded = 255;
					}
					this.LevelMap[i] = (ulong)rounded;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// apply the correction to a bitmap and compute its histogram
		/// </summary>
		/// <param name="inputBitmap">the bitmap</param>
		/// <param name="areaRect">area we are interested in, get the entire bitmap if areaRect = (0,0,0,0)</param>
		/// <param name="useWeightedAverage">true if the mean luminance is weighted by luminance</param>
		/// <param name="outputHistogram">the computed values for the settings</param>
		/// <param name="updateHistogram">update the histogram data as well?</param>
		public void ApplyDeflickerAndMeasure(Bitmap inputBitmap, RectangleF areaRect, bool useWeightedAverage, FenneRo.Histogram outputHistogram, bool updateHistogram )
		{
			// Every pixel of the bitmap is corrected in place, but the histogram counts only
			// pixels inside this rectangle, or the whole bitmap when the rectangle is empty.
			Rectangle rectangle = FenneRo.Histogram.PixelRect(inputBitmap, areaRect);
			// Without a histogram object the method only applies the correction.
			updateHistogram     = updateHistogram && (outputHistogram != null);
			ulong pixelStart, offset;
			double luminance;
			int hIndex;
			if (updateHistogram)
			{
				// Clears the counts and maxima; peaks restart at 1, as in HistogramSummary.
				outputHistogram.InitHistogramData();
				outputHistogram.maxValue = 0.0;
				outputHistogram.maxRed   = 0.0;
				outputHistogram.maxGreen = 0.0;
				outputHistogram.maxBlue  = 0.0;
				for (hIndex = 0; hIndex < 256; hIndex++)
				{
					outputHistogram.redCount[hIndex]       = 0;
					outputHistogram.greenCount[hIndex]     = 0;
					outputHistogram.blueCount[hIndex]      = 0;
					outputHistogram.luminanceCount[hIndex] = 0;
				}
				outputHistogram.peakLuminance = 1;
				outputHistogram.peakColorCount = 1;
			}
	        Rectangle clippingRect = new Rectangle (0, 0, inputBitmap.Width, inputBitmap.Height);
            
            Rectangle measuredArea;
            if (rectangle.IsEmpty)
			{
				measuredArea = clippingRect;
			}
			else
			{
				measuredArea = rectangle;
			}

			if (inputBitmap != null)
			{
				// Locked as 24-bit RGB, with three bytes per pixel in blue, green, red order. The
				// lock is released after the loops.
				BitmapData    bitmapData    = inputBitmap.LockBits(new Rectangle(0, 0, inputBitmap.Width, inputBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				ulong         luminanceSum  = 0u;
				ulong         countedPixels = 0u;
				double        weightedSum   = 0.0;
				double        weightTotal   = 0.0;
				bool          curveChanged;
				// The static flags pick one curve builder: power first, then the deviation curve,
				// then the linear one. When the chosen builder reports no change, pixels are
				// written back unchanged.
				if (PreviewCache.UsePowerCurve)
				{
					curveChanged = this.BuildPowerLookup();
				}
				else if (PreviewCache.UseLinearCurve)
				{
					curveChanged = this.BuildStdDevLookup();
				}
				else
				{
					curveChanged = this.BuildLinearLookup();
				}
				unsafe
				{
					byte*   ptr     = (byte*)bitmapData.Scan0;
					for (int line = clippingRect.Top; line <= clippingRect.Bottom - 1; line++)
					{
						// A row starts at line times Stride, the padded byte length of one row.
						offset      = (ulong)line;
						offset     *= (ulong)bitmapData.Stride;
						offset     += (ulong)(clippingRect.Left * BytesPerPixel);
						for (int pixel = clippingRect.Left; pixel <= clippingRect.Right - 1; pixel++)
						{
							pixelStart = offset;
							ulong blue  = ptr[offset++];
							ulong green = ptr[offset++];
							ulong red   = ptr[offset++];
							// With the lookup table, each channel becomes a single table read.
							if (curveChanged && PreviewCache.UseLookupTable)
							{
								blue  = this.LevelMap[blue] & 255;
								green = this.LevelMap[green] & 255;
								red   = this.LevelMap[red] & 255;
							}
							else if (curveChanged)
							{
								// Without the table, a gamma of at least 0.01 raises each channel,
								// scaled to 0..1, to the power 1/gamma. Smaller gamma values
								// instead multiply by the ratio of the desired mean to the input
								// mean. Results are capped at 255 and truncated rather than
								// rounded.
								float ratio          = (float)(this.keyframe.DesiredLuminance / this.keyframe.InputLuminance);
								float redValue       = red;
								float greenValue     = green;
								float blueValue      = blue;
								if (this.gamma >= 0.01)
								{
									double exponent  = 1.0 / this.gamma;
									redValue         = (float)(Math.Pow(redValue / 255.0, exponent) * 255.0);
									greenValue       = (float)(Math.Pow(greenValue / 255.0, exponent) * 255.0);
									blueValue        = (float)(Math.Pow(blueValue / 255.0, exponent) * 255.0);
								}
								else
								{
									redValue         = ratio * redValue;
									greenValue       = ratio * greenValue;
									blueValue        = ratio * blueValue;
								}
								if (redValue > 255f) redValue = 255f;
								if (greenValue > 255f) greenValue = 255f;
								if (blueValue > 255f) blueValue = 255f;
								red   = (ulong)redValue & 255uL;
								green = (ulong)greenValue & 255uL;
								blue  = (ulong)blueValue & 255uL;
							}
							// Moves back to the start of the pixel to overwrite the three bytes
							// just read.
							offset           = pixelStart;
							ptr[offset++]    = (byte)blue;
							ptr[offset++]    = (byte)green;
							ptr[offset++]    = (byte)red;
							if (updateHistogram && (pixel >= measuredArea.Left && pixel < measuredArea.Right) 
                                && (line >= measuredArea.Top && line < measuredArea.Bottom))
							{
								// Luminance uses the precomputed per-channel tables when they
								// exist. Otherwise it uses weights 0.3, 0.59 and 0.11 plus 0.5 for
								// rounding: red 200, green 100 and blue 50 give 60 + 59 + 5.5 +
								// 0.5 = 125.
								if (FenneRo.Histogram.initialized)
								{
									luminance = FenneRo.Histogram.lumRed[red] + FenneRo.Histogram.lumGreen[green] + FenneRo.Histogram.lumBlue[blue] + 0.5;
								}
								else
								{
									luminance = red * 0.3 + green * 0.59 + blue * 0.11 + 0.5;
								}
								outputHistogram.maxValue = Math.Min(Math.Max(
                                    outputHistogram.maxValue, (double)Math.Max(red, Math.Max(green, blue))), 255.0);
								outputHistogram.maxRed = Math.Min(Math.Max(outputHistogram.maxRed, (double)red), 255.0);
								outputHistogram.maxGreen = Math.Min(Math.Max(outputHistogram.maxGreen, (double)green), 255.0);
								outputHistogram.maxBlue = Math.Min(Math.Max(outputHistogram.maxBlue, (double)blue), 255.0);
								hIndex = (int)luminance & 255;
								if (hIndex > 255) hIndex = 255;
								if (hIndex < 0) hIndex = 0;
								// Black pixels are left out of the luminance counts and of the
								// pixel total countedPixels, so the mean and deviation describe only
								// non-black pixels. Zero channel values are likewise not counted
								// per color.
								if (hIndex != 0)
								{
									outputHistogram.luminanceCount[hIndex]++;
									countedPixels++;
								}
								if (outputHistogram.luminanceCount[hIndex] > outputHistogram.peakLuminance)
								{
									outputHistogram.peakLuminance = outputHistogram.luminanceCount[hIndex];
								}
								luminanceSum += (ulong)hIndex;
								if (red > 0u)
								{
									outputHistogram.redCount[red]++;
								}
								if (green > 0u)
								{
									outputHistogram.greenCount[green]++;
								}
								if (blue > 0u)
								{
									outputHistogram.blueCount[blue]++;
								}
								if (outputHistogram.redCount[red] > outputHistogram.peakColorCount)
								{
									outputHistogram.peakColorCount = outputHistogram.redCount[red];
								}
								if (outputHistogram.greenCount[green] > outputHistogram.peakColorCount)
								{
									outputHistogram.peakColorCount = outputHistogram.greenCount[green];
								}
								if (outputHistogram.blueCount[blue] > outputHistogram.peakColorCount)
								{
									outputHistogram.peakColorCount = outputHistogram.blueCount[blue];
								}
								// The weighted mean sums h squared and h, so brighter pixels count
								// more: pixels at 100 and 200 give 50000 / 300 ≈ 166.7, against a
								// plain mean of 150.
								if (useWeightedAverage)
								{
									weightedSum += (double)hIndex * hIndex;
									weightTotal += hIndex;
								}
							}
						}
					}
					inputBitmap.UnlockBits(bitmapData);
					if (updateHistogram)
					{
						// The plain mean divides the luminance sum by the number of non-black
						// pixels. With none counted, the mean is 0.
						if (useWeightedAverage && weightTotal > 0.0)
						{
							outputHistogram.meanLuminance = weightedSum / weightTotal;
						}
						else if (countedPixels > 0u)
						{
							outputHistogram.meanLuminance = (double)luminanceSum / countedPixels;
						}
						else
						{
							outputHistogram.meanLuminance = 0.0;
						}
						// stdDev is filled with the count-weighted sum of |level - mean| over all
						// bins, divided by the non-black pixel total.
						outputHistogram.stdDev = 0.0;
						if (countedPixels > 0u)
						{
							for (int i = 0; i < 256; i++)
							{
								outputHistogram.stdDev += (double)outputHistogram.luminanceCount[i] *
                                    Math.Abs( i - outputHistogram.meanLuminance	);
							}
							outputHistogram.stdDev /= countedPixels;
						}
					}
				}
			}
			// Output figures are copied to the keyframe only when they were measured.
			if (updateHistogram)
			{
				this.keyframe.OutputLuminance = outputHistogram.meanLuminance;
				this.keyframe.OutputStdDev    = outputHistogram.stdDev;
			}
		}
		/// <summary>
		/// compute a bitmap correction
		/// </summary>
		/// <param name="inputBitmap">the bitmap</param>
		/// <param name="areaRect">area we are interested in, get the entire bitmap if areaRect = (0,0,0,0)</param>
		/// <param name="useWeightedAverage">true if the mean luminance is weighted by luminance</param>
		public void ApplyDeflicker(Bitmap inputBitmap, RectangleF areaRect, bool useWeightedAverage)
		{
			// Applies the same per-pixel correction as ApplyDeflickerAndMeasure to the whole
			// bitmap in place, with no histogram or keyframe update.
			Rectangle rectangle = FenneRo.Histogram.PixelRect(inputBitmap, areaRect);
			ulong offset, pixelStart, red, green, blue;
			Rectangle clippingRect = new Rectangle (0, 0, inputBitmap.Width, inputBitmap.Height);

			if (inputBitmap != null)
			{
				BitmapData bitmapData = inputBitmap.LockBits(new Rectangle(0, 0, inputBitmap.Width, inputBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				bool curveChanged;
				// Rebuilding the curve on every call keeps LevelMap, gain and gamma in step with
				// the current keyframe and the static flags.
				if (PreviewCache.UsePowerCurve)
				{
					curveChanged = this.BuildPowerLookup();
				}
				else if (PreviewCache.UseLinearCurve)
				{
                    curveChanged = this.BuildStdDevLookup();
				}
				else
				{
					curveChanged = this.BuildLinearLookup();
				}

                unsafe
                {
                    byte* ptr = (byte*)bitmapData.Scan0;

                    for (int line = clippingRect.Top; line <= clippingRect.Bottom - 1; line++)
					{
						offset      = (ulong)line;
						offset     *= (ulong)bitmapData.Stride;
						offset     += (ulong)(clippingRect.Left * BytesPerPixel);
						for (int pixel = clippingRect.Left; pixel <= clippingRect.Right - 1; pixel++)
						{
							pixelStart = offset;
							blue    = ptr[offset++];
							green   = ptr[offset++];
							red     = ptr[offset++];
							if (curveChanged && PreviewCache.UseLookupTable)
							{
								blue  = this.LevelMap[blue] & 255;
								green = this.LevelMap[green] & 255;
								red   = this.LevelMap[red] & 255;
							}
							else if (curveChanged)
							{
								float ratio         = (float)(this.keyframe.DesiredLuminance / this.keyframe.InputLuminance);
								float redValue      = red;
								float greenValue    = green;
								float blueValue     = blue;
								if (this.gamma >= 0.01)
								{
									double exponent = 1.0 / this.gamma;
									redValue        = (float)(Math.Pow(redValue / 255.0, exponent) * 255.0);
									greenValue      = (float)(Math.Pow(greenValue / 255.0, exponent) * 255.0);
									blueValue       = (float)(Math.Pow(blueValue / 255.0, exponent) * 255.0);
								}
								else
								{
									redValue        = ratio * redValue;
									greenValue      = ratio * greenValue;
									blueValue       = ratio * blueValue;
								}
								if (redValue > 255f) redValue = 255f;
								if (greenValue > 255f) greenValue = 255f;
								if (blueValue > 255f) blueValue = 255f;
								red             = (ulong)redValue & 255uL;
								green           = (ulong)greenValue & 255uL;
                                blue            = (ulong)blueValue & 255uL;
							}
							// Writes the corrected channels back over the bytes just read, in
							// blue, green, red order.
							offset          = pixelStart;
							ptr[offset++]   = (byte)blue;
							ptr[offset++]   = (byte)green;
							ptr[offset++]   = (byte)red;
						}
					}
					inputBitmap.UnlockBits(bitmapData);
				}
			}
		}
	}
}
