/*
 * Declares a column definition with settable name, Aktivni, Export, Import and Poradi, and
 * read-only Delka, Presnost, nullability, helper flags and a type string.
 */
using System;

namespace Galtenex.Common.Codelists
{
    public interface IDefiniceSloupceCiselniku
    {
        String RecordName { get; set; }
        Boolean Aktivni { get; set; }
        Boolean Export { get; set; }
        Boolean Import { get; set; }
        Int16 Poradi { get; set; }

        Boolean IsRecordCodeColumn { get; }

        Int16? Delka { get; }
        Int16? Presnost { get; }
        Boolean PovolitNull { get; }
        // extra
        Boolean HasDelka { get; }
        Boolean HasPresnost { get; }
        Boolean AllowsNullDelka { get; }
        String TypToString { get; }
    }
}
