/*
 * Wraps a feature type's display name and, when built from an EntityDefinition, also keeps that
 * definition's ID and image data.
 */
using System;
using Brimeto.MGISSDK.Data.Field;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class FeatureTypesData
    {
        private readonly string _name;
        private readonly FeatureImageData _imageData;

        public string Name
        {
            get { return _name; }
        }

        public Guid Id { get; set; }

        public FeatureImageData ImageData
        {
            get { return _imageData; }
        }

        public bool IsFeature
        {
            get
            {
                // A name-only instance keeps Guid.Empty here, so it reports false unless Id is
                // later assigned through the public setter.
                return Id != Guid.Empty;
            }
        }

        /// <summary>
        /// Leaves ImageData null.
        /// </summary>
        public FeatureTypesData(string name)
        {
            _name = name;
        }

        public FeatureTypesData(EntityDefinition definition)
        {
            _name = EntityLabelHelper.GetAliasName(definition, false);
            Id = definition.ID;
            _imageData = new FeatureImageData(definition);
        }
    }
}
