/*
 * Wraps a stream as a mail attachment whose file name gets an extension from the given type.
 */
using System;
using System.IO;
using System.Net.Mail;

namespace Util.Email
{
    public class EmailAttachment
    {
        public static Attachment? Get(Stream fileStream, string fileName, string fileType)
        {
            Attachment? attachment = null;

            // Matching ignores case, and a null fileType throws here; both XLS and XLSX give a
            // .xlsx name, so (report, xls) yields report.xlsx.
            switch (fileType.ToUpper())
            {
                case "XLSX":
                case "XLS":
                    attachment = new Attachment(fileStream, fileName + ".xlsx", "application/vnd.ms-excel");
                    break;

                case "CSV":
                    attachment = new Attachment(fileStream, fileName + ".csv", "application/vnd.ms-excel");
                    break;

                default:
                    attachment = new Attachment(fileStream, fileName + "." + fileType);
                    break;
            }

            return attachment;
        }
    }
}
