/*
 * Adds BinaryWriter and BinaryReader overloads that store a DateTime in its 64-bit ToBinary form,
 * which keeps its Kind, and a Version as four Int32 fields.
 */
using System;
using System.IO;

namespace CardSetup
{
    internal static class SerializationExtensions
    {
        public static void Write(this BinaryWriter writer, DateTime dateTime)
        {
            writer.Write(dateTime.ToBinary());
        }

        public static void Write(this BinaryWriter writer, Version version)
        {
            // Fields are written as Major, Minor, Revision, Build. ReadVersion reads them in that
            // same order and passes build and revision to the constructor in the constructor's own
            // order, so the round trip lines up.
            writer.Write(version.Major);
            writer.Write(version.Minor);
            writer.Write(version.Revision);
            writer.Write(version.Build);
        }

        public static DateTime ReadDateTime(this BinaryReader reader)
        {
            return DateTime.FromBinary(reader.ReadInt64());
        }

        public static Version ReadVersion(this BinaryReader reader)
        {
            var major = reader.ReadInt32();
            var minor = reader.ReadInt32();
            var revision = reader.ReadInt32();
            var build = reader.ReadInt32();
            return new Version(major, minor, build, revision);
        }
    }
}
