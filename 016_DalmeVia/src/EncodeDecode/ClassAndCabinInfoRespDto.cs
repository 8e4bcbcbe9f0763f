/*
 * Holds the decoded class and cabin names, each given as returned and in a sentence-case variant.
 */
namespace DalmeVia.EncodeDecode
{
    public class ClassAndCabinInfoRespDto
    {
        public string ClassName { get; set; }
        public string CabinName { get; set; }
        public string ClassNameSentenceCase { get; set; }
        public string CabinSentenceCase { get; set; }
    }
}
