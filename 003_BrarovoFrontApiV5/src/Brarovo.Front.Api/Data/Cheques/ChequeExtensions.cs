/*
 * Carries four optional XML fragments for a cheque: one before and one after the header, and one
 * before and one after the footer. It also lets them survive runtime serialization. GetObjectData
 * writes each fragment through the Serialize extension under a fixed key. The protected
 * constructor reads them back through the Deserialize extension under the same four keys, so the
 * two sets of keys have to stay identical. The parameterless constructor leaves all four fragments
 * null.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.Data.Cheques
{
    [Serializable]
    public class ChequeExtensions : ISerializable
    {
        /// <summary>
        /// Backing fields for the four properties below, which are plain get/set with no checks, so
        /// any element or null can be stored.
        /// </summary>
        private XElement beforeHeader;
        private XElement afterHeader;
        private XElement beforeFooter;
        private XElement afterFooter;

        public ChequeExtensions()
        {
        }

        public XElement BeforeHeader
        {
            get { return beforeHeader; }
            set { beforeHeader = value; }
        }

        public XElement AfterHeader
        {
            get { return afterHeader; }
            set { afterHeader = value; }
        }

        public XElement BeforeFooter
        {
            get { return beforeFooter; }
            set { beforeFooter = value; }
        }

        public XElement AfterFooter
        {
            get { return afterFooter; }
            set { afterFooter = value; }
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        protected ChequeExtensions(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            // Each key here must match the one written in GetObjectData; renaming a key on one
            // side only breaks the round trip of that fragment.
            BeforeHeader = info.Deserialize("BeforeHeader");
            AfterHeader = info.Deserialize("AfterHeader");
            BeforeFooter = info.Deserialize("BeforeFooter");
            AfterFooter = info.Deserialize("AfterFooter");
        }

        #region ISerializable Members

        /// <summary>
        /// Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("BeforeHeader", BeforeHeader.Serialize());
            info.AddValue("AfterHeader", AfterHeader.Serialize());
            info.AddValue("BeforeFooter", BeforeFooter.Serialize());
            info.AddValue("AfterFooter", AfterFooter.Serialize());
        }
        #endregion
    }
}
