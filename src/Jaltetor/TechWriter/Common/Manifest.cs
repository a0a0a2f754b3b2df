/*
 * Holds a list of image-file property groups and converts the whole list to and from XML with
 * XmlSerializer. AddImage lets an ImageFile write its settings into a new PropertyGroup and
 * appends it. Serialize writes the object to a writer the caller supplies, and Deserialize builds
 * a new instance from text.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace Jaltetor.TechWriter.Common
{
    public class Manifest
    {
        #region Members
        private PropertyCollection mImages;
        #endregion

        #region Public Properties

        /// <summary>
        /// Each group is written as an ImageFile element, so renaming it would stop existing
        /// manifests from loading.
        /// </summary>
        [XmlArrayItem(typeof(PropertyGroup), ElementName = "ImageFile")]
        public PropertyCollection Images
        {
            get
            {
                return this.mImages;
            }
            set
            {
                this.mImages = value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The collection starts empty rather than null, so AddImage works on a new instance.
        /// </summary>
        public Manifest()
        {
            this.mImages = new PropertyCollection();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The file fills the group through its own Save method; the manifest never reads the
        /// entries itself.
        /// </summary>
        public void AddImage(ImageFile file)
        {
            PropertyGroup i = new PropertyGroup();
            file.Save(i);
            this.mImages.Add(i);

        }

        public void Serialize(XmlWriter writer)
        {
            if (writer == null)
                {
                throw new ArgumentNullException("writer");
            }

            XmlSerializer serializer = new XmlSerializer(this.GetType());
            serializer.Serialize(writer, this);

        }

        public static Manifest Deserialize(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(Manifest));
            // The handlers have empty bodies, so unknown elements, attributes and unreferenced
            // objects are passed over and the rest of the manifest is still read.
            deserializer.UnknownElement +=
                new XmlElementEventHandler(
                    formatter_UnknownElement);
            deserializer.UnknownAttribute +=
                new XmlAttributeEventHandler(
                    formatter_UnknownAttribute);
            deserializer.UnreferencedObject +=
                new UnreferencedObjectEventHandler(
                    formatter_UnreferencedObject);

                return (Manifest)deserializer.Deserialize(reader);
            }
            catch (InvalidOperationException x)
            {
                // XmlSerializer reports malformed or mismatched XML as InvalidOperationException,
                // which is rewrapped with a readable message.
                throw new ApplicationException("Unable to read the image manifest.", x);
            }
        }

        private static void formatter_UnknownAttribute(object sender,
XmlAttributeEventArgs e)
        {
        }

        private static void formatter_UnknownElement(object sender,
XmlElementEventArgs eventArgs)
        {

        }

        private static void formatter_UnreferencedObject(object sender,
UnreferencedObjectEventArgs eventArgs)
        {
        }

        #endregion
    }
}
