// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using Tortabex.Data.Implementation;

namespace Tortabex.Data.Models.Merging
{
    /// <summary>Deep, additive copy of one entry onto another, possibly in another database.</summary>
    public class MergingManager
    {
        public MergingManager()
        {
        }

        /// <summary>
        /// Copies fields (overwriting) and a non-empty value field, then merges properties and
        /// children recursively. Nothing in the target is removed.
        /// </summary>
        public void Merge(IEntry source, IEntry target)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (target == null)
                throw new ArgumentNullException("target");
            Entry src = Entry.Of(source);
            foreach (var field in src.FieldItems())
                ((Field)target[field.Key, true]).SetBytes(field.Value.ToArray());
            var value = (Field)src.ValueField;
            if (value.Length > 0)
                ((Field)target.ValueField).SetBytes(value.ToArray());
            foreach (var property in src.PropertyItems())
                Merge(property.Value, target.Property(property.Key));
            foreach (var child in src.ChildItems())
                Merge(child.Value, Entry.Of(target).GetOrCreateChild(child.Key));
        }
    }
}
