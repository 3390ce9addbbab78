/*
 * Exceptions the audit raises, which the tests trigger with an unsupported extension, a non-zip
 * archive and an .sta/.stu without its record.
 */
using System;

namespace DtmAuditTool.Exceptions
{
    public class AppTypeUnknownException : Exception
    {
    }

    public class WrongAppFormatException : Exception
    {
    }

    public class DtmAuditRecordMissingException : Exception
    {
    }

    public class XmlHelperException : Exception
    {
        public XmlHelperException(string message) : base(message)
        {
        }
    }
}
