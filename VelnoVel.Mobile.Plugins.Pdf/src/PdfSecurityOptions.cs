namespace VelnoVel.Mobile.Plugins.Pdf
{
    /// <summary>
    /// Preferences for securing a pdf.
    /// </summary>
    public class PdfSecurityOptions
    {

        /// <summary>
        /// Sets the defaults. Every Enable permission starts false because it is not assigned here,
        /// so a new instance denies printing, editing, form filling, assembly and content
        /// extraction until a caller turns them on. OwnerPassword starts null, so callers must set
        /// it before securing a document.
        /// </summary>
        public PdfSecurityOptions()
        {
            // 256 selects the AESV3 handler. Set 128 to get RC4, as described on KeySize. Other
            // values are not checked here and go to the implementation as given.
            KeySize = 256;
            // By default the XMP metadata is encrypted along with the content. Setting this false
            // leaves the metadata stream readable without the password.
            EncryptMetadata = true;
            // By default the password algorithm follows the standard. Set false only when a reader
            // needs the older 32-byte password behaviour.
            UseEnhancedPasswordValidation = true;
        }


        /// <summary>
        /// Gets or sets the Edit Annontation and Fields permissions. A value of true,
        /// allows user to edit the Annontation and Fields; and a value of false, 
        /// prevents user to edit the Annontation and Fields
        /// </summary>
        public bool EnableAnnotationsAndFieldsEdit { get; set; }

        /// <summary>
        /// Gets or sets the Content Extraction permissions. A value of true,
        /// allows user to extract the content from the PDF V18 or higher standards 
        /// document. On the other hand, a value of false, prevents user
        /// to extract the content
        /// </summary>
        public bool EnableContentExtraction { get; set; }

        /// <summary>
        /// Gets or sets the content extraction permissions for accessibility purposes.
        /// A value of true, allows user to extract the content
        /// from the PDF V18 or higher standards document. 
        /// On the other hand, a value of false, prevents user
        /// to extract the content.
        /// </summary>
        public bool EnableContentExtractionForAccessibility { get; set; }

        /// <summary>
        /// Gets or sets the document Assembly permissions. A value of true,
        /// allows user to assemble PDF V18 document. On the other hand, a value
        /// of false, prevents user to assemble PDF V18 document.
        /// </summary>
        public bool EnableDocumentAssembly { get; set; }

        /// <summary>
        /// Gets or sets the document edit permission. A value of true,  
        /// allows user to edit PDF V18 document, and a value of false,  
        /// prevents user to edit PDF V18 document
        /// </summary>
        public bool EnableDocumentChange { get; set; }

        /// <summary>
        /// Gets or sets the Form fill permission. A value of true,  
        /// allows user to FILL Form Fields of V18 documents, and
        /// a value of false, prevents the user to FILL form Fields of V18
        /// document.
        /// </summary>
        public bool EnableFormsFill { get; set; }

        /// <summary>
        /// Gets or sets the print permissions for both AES-128 and AES 256 encryption 
        /// algorithm. A value of true, allows user to print the PDF V18 document
        /// On the other hand, a value of false will means that document is secured
        /// and prevents the usr from printing the PDF V18 document.
        /// </summary>
        public bool EnablePrint { get; set; }

        /// <summary>
        /// Gets or sets whether to encrypt the XMP metadata of document or not.
        /// Setting value as true will encrypt the XMP metadata of the document and false
        /// will avoid encrypting the XMP metadata stream. Default is true.
        /// </summary>
        public bool EncryptMetadata { get; set; }

        /// <summary>
        /// Gets or sets the encryption key size of the document. 128 bit encryption key size will use RC4 Standard Encryption security handler and 128 bit key length.
        /// 256 enryption key size will use AESV3 StandardEncryption security handler and 256 bit key length.
        /// Default is 256 bit
        /// </summary>
        public int KeySize { get; set; } 

        /// <summary>
        /// Gets or sets the owner password of the document.
        /// 
        /// This password can be used to open the PDF with owner privileges.
        /// PDF standard specifies that the Owner should have rights edit, print, copying of contents, allowing screen readers.
        /// </summary>
        public string OwnerPassword { get; set; }

       
        /// <summary>
        /// 32 bytes length password is used in both AESV2 AND AESV3 security handlers.
        /// When this password is set to true, the algorithm to set 32 bytes password in both AESV2 AND AESV3 will be changed as per PDF Standard and Adobe specifications.
        /// When set to false, even if the algorithm doesn't satisfy the PDF standards and adobe guidelines, it is used for backward compatibility.
        /// Default is true.
        /// </summary>
        public bool UseEnhancedPasswordValidation { get; set; }
    }
}
