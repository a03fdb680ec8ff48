using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a Cos dictionary container.
    /// </summary>
    public class PdfCosDictionaryContainer : PdfCosDictionary, IIndirectObject
    {
        private long assignedNumber;
        private long configValue;
        private long loadedNumber;
        private long originalObjectNumber;

        /// <summary>
        /// Context id used to identify processes.
        /// </summary>
        protected int processContextID;

        /// <summary>
        /// Context id used to set the object number.
        /// </summary>
        protected int setObjectNumberContextID;

        /// <summary>
        /// Context id used for saving.
        /// </summary>
        protected int saveContextID;

        /// <summary>
        /// Initializes a new instance of the PdfCosDictionaryContainer object.
        /// </summary>
        public PdfCosDictionaryContainer()
        {
            loadedNumber = 0;
            _objectType = PdfCosObjectType.Cos;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCosDictionaryContainer object from the existing Dictionary object.
        /// </summary>
        /// <param name="items">Dictionary object containing PdfCosName and PdfCosObject key-value pairs.</param>
        internal PdfCosDictionaryContainer( Dictionary<PdfCosName, PdfCosObject> items ) : base(items)
        {
            loadedNumber = 0;
            _objectType = PdfCosObjectType.Cos;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCosDictionaryContainer object from the existing PdfCosDictionary object.
        /// </summary>
        /// <param name="dictionary">Existing PdfCosDictionary object.</param>
        public PdfCosDictionaryContainer (PdfCosDictionary dictionary)
        {
            loadedNumber = 0;
            _objectType = PdfCosObjectType.Cos;

            foreach (string key in dictionary.Keys)
            {
                this[key] = dictionary[key];
            }

            IsModified = false;
        }

        /// <summary>
        /// Gets the object number for the PdfCosDictionaryContainer.
        /// </summary>        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public long Number => assignedNumber;

        internal long AssignedNumber => assignedNumber;

        internal long IncreaseConfig
        {
            get => configValue;
            set => configValue = value;
        }

        internal long LoadedNumber
        {
            get => loadedNumber;
            set => loadedNumber = value;
        }

        /// <summary>
        /// Gets the original object number for the PdfCosDictionaryContainer.
        /// </summary>
        public long OriginalObjectNumber
        {
            get => originalObjectNumber;
            internal set => originalObjectNumber = value;
        }

        internal virtual long SetObjectNumber( SaveContext saveContext, long objectNumber )
        {
            // Numbers are assigned at most once per save context; later calls in the same context
            // return objectNumber unchanged.
            if (saveContext.SaveId != setObjectNumberContextID)
            {
                setObjectNumberContextID = saveContext.SaveId;

                if (!saveContext.IsIncremental)
                {
                    assignedNumber = objectNumber;
                    objectNumber += 1;
                }
                else
                {
                    // When the save is incremental, an object that already has a loaded number keeps
                    // it and uses up no new number.
                    if (loadedNumber != 0)
                    {
                        assignedNumber = loadedNumber;
                    }
                    else
                    {
                        assignedNumber = objectNumber;
                        objectNumber += 1;
                    }
                }
            }

            return objectNumber;
        }

        /// <inheritdoc />
        public bool ProcessObject( object saveContext )
        {
            SaveContext context = saveContext as SaveContext;
            // Returns true only the first time in a given context, so each object is collected
            // once per save.
            bool result = processContextID != context.SaveId;
            processContextID = context.SaveId;
            return result;
        }

        internal bool IsProcessedInContext( int saveId )
        {
            return processContextID == saveId;
        }

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public long AssignObjectNumber( object saveContext, long objectNumber )
        {
            return SetObjectNumber(saveContext as SaveContext, objectNumber);
        }

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public long AssignObjectNumberNoCheck( object saveContext, long objectNumber )
        {
            SaveContext context = saveContext as SaveContext;

            // Also records the context, so a later SetObjectNumber call in the same context keeps
            // this number.
            setObjectNumberContextID = context.SaveId;

            assignedNumber = objectNumber;
            return objectNumber + 1;
        }

        /// <inheritdoc />
        internal override void Save( SaveContext saveContext, long objectNumber )
        {
            // Skips writing an unchanged object that kept its loaded number in an incremental
            // save.
            if (!IsModified && saveContext.IsIncremental && LoadedNumber == AssignedNumber)
            {
                return;
            }

            if (saveContext.SaveId != saveContextID)
            {
                WriteNoCheck(saveContext, objectNumber);
            }
        }

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Write( object saveContext, long objectNumber )
        {
            Save(saveContext as SaveContext, objectNumber);
        }

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void WriteNoCheck( object saveContextObj, long objectNumber )
        {
            SaveContext saveContext = saveContextObj as SaveContext;
            saveContextID = saveContext.SaveId;

            // Records the byte offset of the object under its number before any bytes are written.
            saveContext.XrefOffsets[assignedNumber] = saveContext.OutputStream.Position;

            TokenWriter.WriteIntegers(saveContext.OutputStream, assignedNumber);
            saveContext.OutputStream.Write(ObjectHeader, 0, ObjectHeaderLength);
            // The body is written with the assigned number as the owning object number.
            base.Save(saveContext, assignedNumber);
            saveContext.OutputStream.Write(ObjectFooter, 0, ObjectFooterLength);
        }
    }
}
