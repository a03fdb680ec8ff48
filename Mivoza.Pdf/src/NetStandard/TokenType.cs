namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The explicit values 3 and 4 match implicit numbering, so the members are contiguous from 0
    /// to 23. For example, Trailer is 5, Keyword is 13, and String is 23.
    /// </summary>
    internal enum TokenType
    {
        Integer,
        Real,
        Reference,
        True = Reference + 1,
        False = Reference + 2,
        Trailer,
        Obj,
        EndObj,
        Null,
        Stream,
        EndStream,
        StartXref,
        Xref,
        Keyword,
        EndOfFile,
        Error,
        DictionaryStart,
        DictionaryEnd,
        ArrayStart,
        ArrayEnd,
        ProcedureStart,
        ProcedureEnd,
        Name,
        String
    }
}
