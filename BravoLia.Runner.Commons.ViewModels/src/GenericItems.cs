/*
 * Defines a general-purpose bindable item whose numbered slots (strings, numbers, flags, date,
 * image, color) are filled by whichever screen uses it, plus three equality comparers for grouping
 * such items. Every slot setter goes through MvvmCross SetProperty, so bound views refresh when a
 * value changes. Identity comes from ItemKey: a fresh key is made per instance, and Equals and
 * GetHashCode look at nothing else. The comparers instead treat items as equal by Integer1, by the
 * year of DateTime1 or by the month of DateTime1, for use with LINQ operators such as Distinct or
 * GroupBy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// Each property setter calls SetProperty, which stores the value and raises PropertyChanged
    /// only when the new value differs, so setting the same value twice notifies once.
    /// </summary>
    public class GenericItem : MvxViewModel
    {
        private short _shortint1 = 0;
        private int _integer1 = 0;
        private int _integer2 = 0;
        private string _string1;
        private string _string2;
        private string _string3;
        private string _string4;
        private string _string5;
        private string _string6;
        private string _string7;
        private double _double1 = 0.0;
        private double _double2 = 0.0;
        private double _double3 = 0.0;
        private string _image1;
        private ImageSource _imageForms = null;
        private List<FFImageLoading.Work.ITransformation> image1Transformations = null;
        private bool _bool1 = false;
        private bool _bool2 = false;
        private bool _bool3 = false;
        private bool _bool4 = false;
        private bool _bool5 = false;
        private bool _bool6 = false;
        private bool _bool7 = false;
        private bool _bool8 = false;
        /// <summary>
        /// Unset dates stay at DateTime.MinValue, so the year comparer below groups them under year
        /// 1 and the month comparer under month 1.
        /// </summary>
        private DateTime _dateTime1 = DateTime.MinValue;
        private Guid _itemkey = new Guid();
        private System.Drawing.Color _color1;
        /// <summary>
        /// The constructor replaces the field initializer's key with Guid.NewGuid(), so two items
        /// built this way are never Equal unless ItemKey is later assigned.
        /// </summary>
        public GenericItem()
        {
            ItemKey = Guid.NewGuid();
        }

        public event EventHandler Action1;
        /// <summary>
        /// Virtual so a subclass can run extra work or suppress the event; the null-conditional
        /// call makes raising it with no subscribers a no-op.
        /// </summary>
        public virtual void ExecuteAction1()
        {
            Action1?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Action2;
        public virtual void ExecuteAction2()
        {
            Action2?.Invoke(this, EventArgs.Empty);
        }

        public MvxCommand<Guid> Command1 { get;set; }

        public short ShortInt1
        {
            get
            {
                return _shortint1;
            }
            set
            {
                SetProperty(ref _shortint1, value);
            }
        }
        public int Integer1
        {
            get
            {
                return _integer1;
            }
            set
            {
                SetProperty(ref _integer1, value);
            }
        }
        public int Integer2
        {
            get
            {
                return _integer2;
            }
            set
            {
                SetProperty(ref _integer2, value);
            }
        }
        
        public string String1
        {
            get
            {
                return _string1;
            }
            set
            {
                SetProperty(ref _string1, value);
            }
        }
        public string String2
        {
            get
            {
                return _string2;
            }
            set
            {
                SetProperty(ref _string2, value);
            }
        }
        public string String3
        {
            get
            {
                return _string3;
            }
            set
            {
                SetProperty(ref _string3, value);
            }
        }
        public string String4
        {
            get
            {
                return _string4;
            }
            set
            {
                SetProperty(ref _string4, value);
            }
        }
        public string String5
        {
            get
            {
                return _string5;
            }
            set
            {
                SetProperty(ref _string5, value);
            }
        }
        public string String6
        {
            get
            {
                return _string6;
            }
            set
            {
                SetProperty(ref _string6, value);
            }
        }
        public string String7
        {
            get
            {
                return _string7;
            }
            set
            {
                SetProperty(ref _string7, value);
            }
        }
        public double Double1 
        {
            get
            {
                return _double1;
            }
            set
            {
                SetProperty(ref _double1, value);
            }
        }
        public double Double2
        {
            get
            {
                return _double2;
            }
            set
            {
                SetProperty(ref _double2, value);
            }
        }
        public double Double3
        {
            get
            {
                return _double3;
            }
            set
            {
                SetProperty(ref _double3, value);
            }
        }

        public string Image1
        {
            get
            {
                return _image1;
            }
            set
            {
                SetProperty(ref _image1, value);
            }
        }

        public ImageSource ImageSourceForms
        {
            get
            {
                return _imageForms;
            }
            set
            {
                SetProperty(ref _imageForms, value);
            }
        }

        public List<FFImageLoading.Work.ITransformation> Image1Transformations
        {
            get
            {
                return image1Transformations;
            }
            set
            {
                SetProperty(ref image1Transformations, value);
            }
        }

        public bool Bool1
        {
            get
            {
                return _bool1;
            }
            set
            {
                SetProperty(ref _bool1, value);
            }
        }

        public bool Bool2
        {
            get
            {
                return _bool2;
            }
            set
            {
                SetProperty(ref _bool2, value);
            }
        }

        public bool Bool3
        {
            get
            {
                return _bool3;
            }
            set
            {
                SetProperty(ref _bool3, value);
            }
        }

        public bool Bool4
        {
            get
            {
                return _bool4;
            }
            set
            {
                SetProperty(ref _bool4, value);
            }
        }

        public bool Bool5
        {
            get
            {
                return _bool5;
            }
            set
            {
                SetProperty(ref _bool5, value);
            }
        }

        public bool Bool6
        {
            get
            {
                return _bool6;
            }
            set
            {
                SetProperty(ref _bool6, value);
            }
        }

        public bool Bool7
        {
            get
            {
                return _bool7;
            }
            set
            {
                SetProperty(ref _bool7, value);
            }
        }

        public bool Bool8
        {
            get
            {
                return _bool8;
            }
            set
            {
                SetProperty(ref _bool8, value);
            }
        }

        public DateTime DateTime1
        {
            get
            {
                return _dateTime1;
            }
            set
            {
                SetProperty(ref _dateTime1, value);
            }
        }

        public Guid ItemKey
        {
            get
            {
                return _itemkey;
            }
            set
            {
                SetProperty(ref _itemkey, value);
            }
        }

        /// <summary>
        /// Free payload with no change notification; the hamburger menu stores a boxed enum here
        /// and casts it back when an item is clicked.
        /// </summary>
        public object ObjectModel { get; set; } = null;

        public System.Drawing.Color Color1
        {
            get
            {
                return _color1;
            }
            set
            {
                SetProperty(ref _color1, value);
            }
        }

        /// <summary>
        /// Gives String1 as the display text, so controls that call ToString show the label, and
        /// show nothing when String1 is null.
        /// </summary>
        public override string ToString()
        {
            return String1;
        }

        /// <summary>
        /// Two items are equal only when both are GenericItem with the same ItemKey; labels, flags
        /// and all other slots are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is GenericItem item))
            {
                return false;
            }

            return ItemKey == item.ItemKey;
        }

        /// <summary>
        /// Hashes the key's text form, so equal keys always give equal hashes and items with one
        /// key fall into one HashSet or Dictionary entry.
        /// </summary>
        public override int GetHashCode()
        {
            return ItemKey.ToString().GetHashCode();
        }

    }

    /// <summary>
    /// Matches items by Integer1 alone; with Distinct, items holding 3, 3 and 7 reduce to the first
    /// 3 and the 7.
    /// </summary>
    public class GenericItemCompareOnInteger1 : IEqualityComparer<GenericItem>
    {
        public bool Equals(GenericItem x, GenericItem y)
        {
            return x.Integer1 == y.Integer1;
        }

        public int GetHashCode(GenericItem obj)
        {
            // The integer is its own hash, which agrees with Equals because equal Integer1 values
            // give identical hashes.
            return obj.Integer1;
        }
    }

    /// <summary>
    /// Matches items by calendar year only; 2021-03-05 and 2021-11-20 are equal here, and
    /// 2020-12-31 and 2021-01-01 are not.
    /// </summary>
    public class GenericItemCompareDateTime1Year : IEqualityComparer<GenericItem>
    {
        public bool Equals(GenericItem x, GenericItem y)
        {
            return x.DateTime1.Year == y.DateTime1.Year;
        }

        public int GetHashCode(GenericItem obj)
        {
            // Year is 1 to 9999, so it serves directly as a hash consistent with Equals.
            return obj.DateTime1.Year;
        }
    }

    /// <summary>
    /// Matches items by month number alone and ignores the year, so March 2020 and March 2021 are
    /// equal and fall in one group.
    /// </summary>
    public class GenericItemCompareDateTime1Month : IEqualityComparer<GenericItem>
    {
        public bool Equals(GenericItem x, GenericItem y)
        {
            return x.DateTime1.Month == y.DateTime1.Month;
        }

        public int GetHashCode(GenericItem obj)
        {
            // Month is 1 to 12, so at most twelve distinct hash values appear.
            return obj.DateTime1.Month;
        }
    }
}
