/*
 * Declares a revision record with a read-only Id and DefiniceCiselnikuId. All other members are
 * settable, and PlatnostOd, PlatnostDo and PortalId are nullable.
 */
using System;

namespace Galtenex.Common.Codelists
{
    public interface IRevizeCiselniku
    {
        Int32 Id { get; }
        DateTime? PlatnostOd { get; set; }
        DateTime? PlatnostDo { get; set; }
        String Poznamka { get; set; }
        DateTimeOffset NahranoDatumCas { get; set; }
        String NahranoOsoba { get; set; }
        String SouborNazev { get; set; }
        String SouborMd5 { get; set; }
        Boolean Stornovana { get; set; }
        Int32? PortalId { get; set; }

        Int32 DefiniceCiselnikuId { get; }
    }
}
