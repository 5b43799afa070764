/*
 * Builds the program's exceptions with messages from the resources. Each method returns the
 * exception and the caller throws it. All but FileNotFound go through Create and yield an
 * ApplicationException whose message is the resource format filled with the arguments.
 */
using System;
using System.IO;
using CardSetup.Properties;

namespace CardSetup.Utils
{
    /// <summary>
    /// Makes the exceptions the program throws, with their messages from the resources.
    /// </summary>
    internal static class Exceptions
    {
        public static Exception FormatDriveError(string drive)
        {
            return Create(Resources.Exceptions_FormatDriveError, drive);
        }

        public static FileNotFoundException FileNotFound(string fileName)
        {
            // The file name goes into the message and also into the exception's FileName property.
            return new FileNotFoundException(string.Format(Resources.Exceptions_FileNotFound, fileName), fileName);
        }

        public static Exception CantLoadSupportedModels()
        {
            return Create(Resources.Exceptions_CantLoadSupportedModels);
        }

        public static Exception CantLoadRevisionsForModel(string model)
        {
            return Create(Resources.Exceptions_CantLoadRevisionsForModel, model);
        }

        public static Exception FirmwareIsUnsupported(string model, string revision)
        {
            return Create(Resources.Exceptions_FirmwareIsUnsupported, model, revision);
        }

        public static Exception CantGetBinaryResource(string name)
        {
            return Create(Resources.Exceptions_CantGetBinaryResource, name);
        }

        public static Exception CantOpenDrive(string drive)
        {
            return Create(Resources.Exceptions_CantOpenDrive, drive);
        }

        public static Exception BufferLengthIsOutOfRange()
        {
            return Create(Resources.Exceptions_BufferLengthIsOutOfRange);
        }

        /// <summary>
        /// For example, CantOpenDrive("E:") fills the resource text's {0} with "E:". A format with
        /// more placeholders than arguments throws FormatException here.
        /// </summary>
        private static Exception Create(string format, params object[] args)
        {
            return new ApplicationException(string.Format(format, args));
        }
    }
}
