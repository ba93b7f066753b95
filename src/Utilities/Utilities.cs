using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Static initializers run in textual order, so these get Folder numbers 1 to 8 from TelleNo to
    /// PvImages; any other new Folder takes the next number.
    /// </summary>
    [ DataContract( Namespace = "") ]
    public class Folders
    {
        // User Selectable
        public static readonly Folder TelleNo = new Folder("TelleNo");        // By Definition the Main Folder
        public static readonly Folder Config   = new Folder("Config");          // TelleNo Support Sub Folder in Exec   Ex : Root_dir\TelleNo\Exec\Config 
        public static readonly Folder Settings = new Folder("Settings");        // TelleNo Support Sub Folder in Exec   Ex : Root_dir\TelleNo\Exec\Config\Settings 
        public static readonly Folder Scripts  = new Folder("Scripts");         // TelleNo Support Sub Folder in Source Ex : Root_dir\TelleNo\Scripts 
        public static readonly Folder Source   = new Folder("Source");          // By definition the Source Code Folder      Ex : Root_dir\Source 
        // System/Auto             
        public static readonly Folder Data     = new Folder("Data");            // UI Application requirement.               Ex : Root_dir\Source\Data
        public static readonly Folder Exec     = new Folder("Exec");            // For the Exec Build folder.                Ex : Root_dir\Exec
        public static readonly Folder PvImages = new Folder("PvImages");        // PV Capture Folder.
    }

    /// <summary>
    /// Numbers items per runtime type in construction order: the first instance of a type gets 1,
    /// and each later one gets the count plus one. The name plays no part in the number.
    /// </summary>
    [ Serializable ]
    public abstract class EnumItem
    {
        private static Dictionary<System.Type, int> _maxItemCount = new Dictionary<System.Type, int>();
        private int enumValue;
        private string enumName;

        protected EnumItem( string name ) 
        {
            enumName = name;
            System.Type enumType = this.GetType();
            if (!_maxItemCount.ContainsKey(enumType))
            {
                _maxItemCount.Add(enumType, 1);
                enumValue = 1;
            }
            else
                _maxItemCount[enumType] = (enumValue = _maxItemCount[enumType] + 1);
        }

        /// <summary>
        /// Number of instances of this type created so far, which is also the highest number handed
        /// out.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                if (_maxItemCount.ContainsKey(this.GetType()))
                    count = _maxItemCount[this.GetType()];
                return count;
            }
        }

        /// <summary>
        /// Converts to the sequence number; a null item throws here.
        /// </summary>
        public static implicit operator Int32(EnumItem enumItem)
        {
            return enumItem.enumValue;
        }

        public static bool operator ==(EnumItem lhs, EnumItem rhs)
        {
            if (ReferenceEquals(lhs, rhs))
                return true;

            if (ReferenceEquals(lhs, null) ||
                ReferenceEquals(rhs, null))
                return false;

            // Equality and hashing use only the sequence number, never the name.
            return lhs.enumValue == rhs.enumValue;
        }

        public static bool operator !=(EnumItem lhs, EnumItem rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(Object obj)
        {
            // Check for null values and compare run-time types.
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null)
                return false;

            EnumItem objAsEnum = obj as EnumItem;
            if (objAsEnum == null)
                return false;

            return this.enumValue == objAsEnum.enumValue;
        }

        public override Int32 GetHashCode()
        {
            return enumValue.GetHashCode();
        }

        public override string ToString()
        {
            return enumName;
        }
    }

    public class Folder : EnumItem
    {
        public Folder( string name ) : base( name ) { }
    }   
}
