/*
 * Wraps a data entry whose value is a media Guid plus an element id string. Both are exposed as
 * properties, and every change writes the whole value back and raises PropertyChanged for both
 * names. InstanceArchiveReference is bound by attribute to its formatter. The formatter writes the
 * Guid and then the string using the system formatters, and reads them back in that same order.
 */
using System;
using Tortabex.Data;
using System.ComponentModel;
using Tortabex.Data.DataFormatProviders;

namespace Tortabex.Deployment.Package.Objects
{
    public class ArchiveReference : INotifyPropertyChanged
    {
        private InstanceArchiveReference InternalObject { get; set; }
        private IEntry Key { get; set; }

        public ArchiveReference(IEntry key)
        {
            if (key == null) throw new ArgumentNullException("key");
            Key = key;
            Load();
        }

        private void Load()
        {
            // A fresh instance is passed as the fallback, so a missing value reads as Guid.Empty
            // and an empty element id.
            InternalObject = Key.ValueField.getValue<InstanceArchiveReference>(new InstanceArchiveReference());
        }

        /// <summary>
        /// Writes the whole value at once, then raises change events for both properties whichever
        /// one was set.
        /// </summary>
        private void Save()
        {
            Key.ValueField.setValue<InstanceArchiveReference>(InternalObject);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("MediaId"));
                PropertyChanged(this, new PropertyChangedEventArgs("ElementId"));
            }
        }

        public Guid MediaId
        {
            get
            {
                return InternalObject.mediaId;
            }
            set
            {
                // Each setter saves immediately, so setting both properties stores the value twice
                // and raises four events.
                InternalObject.mediaId = value;
                Save();
            }
        }

        public String ElementId
        {
            get
            {
                return InternalObject.elementId;
            }
            set
            {
                InternalObject.elementId = value;
                Save();
            }
        }

        /// <summary>
        /// Goes through the other instance's setters, so the other entry is saved and its listeners
        /// are notified for each property.
        /// </summary>
        public void CopyTo(ArchiveReference other)
        {
            if (other == null) throw new ArgumentNullException("other");
            other.MediaId = MediaId;
            other.ElementId = ElementId;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    [DSAutoDataLayoutTypeAttribute(typeof(InstanceArchiveReferenceFormatter))]
    public class InstanceArchiveReference
    {
        public Guid mediaId = Guid.Empty;
        public string elementId = "";
    }

    public class InstanceArchiveReferenceFormatter : IDataFormatProvider
    {
        private IDataFormatProvider GuidFormatter { get; set; }
        private IDataFormatProvider StringFormatter { get; set; }

        public InstanceArchiveReferenceFormatter()
        {
            GuidFormatter = DataFormatsManager.SystemManager.GetFormatProvider(typeof(Guid));
            StringFormatter = DataFormatsManager.SystemManager.GetFormatProvider(typeof(String));
        }

        public object FromStream(IDatabase caller, System.IO.Stream source)
        {
            InstanceArchiveReference result = new InstanceArchiveReference();
            // An empty stream yields the defaults, Guid.Empty and an empty string, instead of
            // attempting a read.
            if (source.Length > 0)
            {
                // The read order must match ToStream: the Guid first, then the string, from the
                // same stream position.
                result.mediaId = (Guid)GuidFormatter.FromStream(caller, source);
                result.elementId = (String)StringFormatter.FromStream(caller, source);
            }
            return result;
        }

        public Type GetValueType()
        {
            return typeof(InstanceArchiveReference);
        }

        public void ToStream(IDatabase caller, System.IO.Stream target, object value)
        {
            InstanceArchiveReference val = value as InstanceArchiveReference;
            // A value of another type, or null, writes nothing to the target stream, and reading
            // that empty value gives the defaults.
            if (val != null)
            {
                GuidFormatter.ToStream(caller, target, val.mediaId);
                StringFormatter.ToStream(caller, target, val.elementId);
            }
        }
    }
}
