/*
 * Plain record for one storage attribute reading: its name, numeric Id, status text, and integer
 * threshold and value.
 */
namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class DetailedPredictiveSmartAttributesInfo
    {
        public string Attribute { get; set; }
        public int Id { get; set; }
        public string Status { get; set; }
        public int Threshold { get; set; }
        public int Value { get; set; }
    }
}
