/*
 * Holds shared names for codelist database objects: the CisMan schema, the export view prefix, the
 * user-data suffix, and column names paired with their SQL column declarations.
 */
namespace Galtenex.Common.Codelists
{
    public static class CodelistsConstants
    {
        public const string Schema = "CisMan";
        public const string ExportViewPrefix = "Export";
        public const string UserDataPostFix = "Uzivatelske";

        public readonly static char[] AllowedCharsInColumnName = new char[] { '_' };

        public readonly static string CNPlatnostOd = "PlatnostOd";
        /// <summary>
        /// Each declaration embeds its name constant, and static initializers run in textual order,
        /// so the name is already set when the declaration is built.
        /// </summary>
        public readonly static string CNPlatnostOdSqlDeclaration = $"{CNPlatnostOd} DATE NULL";

        public readonly static string CNPlatnostDo = "PlatnostDo";
        public readonly static string CNPlatnostDoSqlDeclaration = $"{CNPlatnostDo} DATE NULL";

        public readonly static string CNUserDataAktivni = "Aktivni";
        public readonly static string CNUserDataAktivniSqlDeclaration = $"{CNUserDataAktivni} BIT NOT NULL";

        public readonly static string CNUserDataUzivatelskyCiselnikRef = "UzivatelskyCiselnikRef";
        /// <summary>
        /// Declares a non-null foreign key to CisMan.UzivatelskyCiselnik (ID), with the schema
        /// written literally.
        /// </summary>
        public readonly static string CNUserDataUzivatelskyCiselnikRefSqlDeclaration = $"{CNUserDataUzivatelskyCiselnikRef} INT NOT NULL FOREIGN KEY REFERENCES CisMan.UzivatelskyCiselnik (ID)";
    }
}
