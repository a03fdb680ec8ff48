/*
 * Fills, signs, flattens and encrypts PDF forms through extension methods on the PDF library's
 * document and field types. It also registers the security and template-renderer services when the
 * plugin loads. Template values go into text, checkbox or plain fields, or are drawn as images
 * over a field's first widget. The document-level methods return the document so that calls can be
 * chained before saving.
 */
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Plugins;
using System;
using System.Linq;
using VelnoVel.Core;
using System.Globalization;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf;
using System.IO;
using Mivoza.Pdf.Graphics;

namespace VelnoVel.Mobile.Plugins.Pdf
{
  public class PdfPlugin : IMxpPlugin
  {
    public void Configure(IMxpPluginConfiguration configuration)
    {
      
    }

    public void Load()
    {
      // Consumers can resolve these services from the container only after Load has run.
      Mxp.IoC.Register<IPdfSecurity, PdfSecurity>();
      Mxp.IoC.Register<IPdfTemplateRenderer, PdfTemplateRenderer>();
    }
  }
  public static class PdfPluginPlatformExtensions
  {
    /// <summary>
    /// The template's type is checked first, so a byte array is drawn as an image whatever kind of
    /// form field it targets. Otherwise text boxes take text, checkboxes take a bool, and only an
    /// exact PdfField (not a subclass) takes the raw value. Any other field kind adds an error to
    /// results instead of throwing.
    /// </summary>
    public static void FillField(this ITemplateField templateField, PdfField formField, Notification results)
    {
      var textBoxField = formField as PdfTextBoxField;
      var checkboxField = formField as PdfCheckBoxField;

      if (templateField.Type == typeof(byte[]) && formField != null)
        FillImage(formField, templateField);
      else if (textBoxField != null)
        textBoxField.Text = templateField.GetTextValue();
      else if (checkboxField != null)
        checkboxField.Checked = templateField.GetBoolValue(false);
      else if (formField.GetType() == typeof(PdfField))
        formField.Value = templateField.Value;
      else
      {
        var message = string.Format(CultureInfo.InvariantCulture, "{0} form field is not supported", formField.GetType().Name);
        results.Add(new NotificationItem(message, SeverityType.Error));
      }
    }

    /// <summary>
    /// Decodes the template's byte array as PNG by default, or as JPEG otherwise. It draws the
    /// image scaled to the first widget's visual rectangle on that widget's page. A null value
    /// draws nothing.
    /// </summary>
    public static void FillImage(this PdfField formField, ITemplateField templateField, PdfImageType imageType = PdfImageType.Png)
    {
      if (templateField.Value != null)
      {
        using (MemoryStream imageStream = new MemoryStream((byte[])templateField.Value))
        {
          var fieldWidget = formField.Widgets[0];
          var rect = fieldWidget.VisualRectangle;
          PdfImage image;
          if (imageType == PdfImageType.Png)
          {
            image = new PdfPngImage(imageStream);
          }
          else
          {
            image = new PdfJpegImage(imageStream);
          }
          fieldWidget.Page.Graphics.DrawImage(image, rect.Left, rect.Top, rect.Width, rect.Height);
        }
      }
    }

    /// <summary>
    /// Wraps the bytes in a memory stream that is disposed once the stream overload returns. Unlike
    /// that overload, it returns nothing.
    /// </summary>
    public static void FillFormSignature(this PdfFixedDocument document, string formFieldName, byte[] imageStream, PdfImageType imageType)
    {
      using (MemoryStream signatureImageStream = new MemoryStream(imageStream))
      {
        FillFormSignature(document, formFieldName, signatureImageStream, imageType);
      }
    }

    public static PdfFixedDocument FillFormSignature(this PdfFixedDocument document, string formFieldName, Stream imageStream, PdfImageType imageType)
    {
      var field = document.Form.Fields[formFieldName];

      // A missing field name stops signing with an MxpException rather than leaving the document
      // unsigned.
      if (field == null)
        throw new MxpException("Cannot locate form signature field name '{0}' in pdf", formFieldName);

      // Only the first widget is used, so a field with several widgets shows the signature in one
      // place.
      var fieldWidget = field.Widgets[0];
      var rect = fieldWidget.VisualRectangle;
      PdfImage image;
      if (imageType == PdfImageType.Png)
      {
        image = new PdfPngImage(imageStream);
      }
      else
      {
        image = new PdfJpegImage(imageStream);
      }
      fieldWidget.Page.Graphics.DrawImage(image, rect.Left, rect.Top, rect.Width, rect.Height);
      return document;
    }

    public static PdfFixedDocument FlattenFormFields(this PdfFixedDocument document)
    {
      document.Form.FlattenFields();
      return document;
    }

    /// <summary>
    /// Returns the value of the first field whose mapping name, name or alternate name matches. It
    /// returns null when nothing matches or the value is not a string. For example, a field named
    /// "Total" with no mapping name matches "Total" through its Name.
    /// </summary>
    public static string ReadFieldValue(this PdfFieldCollection fields, string uniqueName)
    {
      return fields.FirstOrDefault(x =>
          ValueEqual(x.MappingName, uniqueName) ||
          ValueEqual(x.Name, uniqueName) ||
          ValueEqual(x.AlternateName, uniqueName))?.Value as string;
    }

    public static T FormField<T>(this PdfFixedDocument document, string formFieldName)
      where T : PdfField
    {
      return document.Form.Fields[formFieldName] as T;
    }

    /// <summary>
    /// Copies the permissions, key size and owner password from the options into an AES handler,
    /// then saves the encrypted output to outputStream.
    /// </summary>
    public static PdfFixedDocument SecurePdf(this PdfFixedDocument document, PdfSecurityOptions securityOptions, Stream outputStream)
    {
      var secure = new PdfAesSecurityHandler
      {
        UseEnhancedPasswordValidation = securityOptions.UseEnhancedPasswordValidation,
        EnableContentExtractionForAccessibility = securityOptions.EnableContentExtractionForAccessibility,
        EnableDocumentAssembly = securityOptions.EnableDocumentAssembly,
        EnableDocumentChange = securityOptions.EnableDocumentChange,
        EnableContentExtraction = securityOptions.EnableContentExtraction,
        EnableFormsFill = securityOptions.EnableFormsFill,
        EnableAnnotationsAndFieldsEdit = securityOptions.EnableAnnotationsAndFieldsEdit,
        EnablePrint = securityOptions.EnablePrint,
        EncryptMetadata = securityOptions.EncryptMetadata,
        KeySize = securityOptions.KeySize,
        OwnerPassword = securityOptions.OwnerPassword
      };

      document.Save(outputStream, secure);

      return document;
    }

    /// <summary>
    /// Uses case-sensitive ordinal equality. A null or empty property never matches, so fields
    /// without a mapping or alternate name are matched only by their other names.
    /// </summary>
    private static bool ValueEqual(string propertyValue, string someValue)
    {
      return !string.IsNullOrEmpty(propertyValue) && propertyValue.Equals(someValue);
    }
  }
}
