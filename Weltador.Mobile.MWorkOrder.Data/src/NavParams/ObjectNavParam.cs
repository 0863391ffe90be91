using System.Runtime.Serialization;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Navigation parameter for the ObjectSelection and ObjectView pages
    /// </summary>
    [DataContract]
    public class ObjectNavParam : NavigationParameter<ObjectNavParam>
    {
        /// <summary>
        /// Contract from the cadastral structure item
        /// </summary>
        [DataMember]
        public string MchContract { get; private set; }

        /// <summary>
        /// MchCode from the cadastral structure item
        /// </summary>
        [DataMember]
        public string MchCode { get; private set; }

        /// <summary>
        /// TestPointId from the cadastral structure item
        /// </summary>
        [DataMember]
        public string TestPointId { get; private set; }

        /// <summary>
        /// Object measurement id, only used when direct fetching from notifications
        /// </summary>
        [DataMember]
        public double? MeasurementValueSeq { get; private set; }

        /// <summary>
        /// StructureType from the cadastral structure item
        /// </summary>
        [DataMember]
        public StructureType? StructureType { get; private set; }

        /// <summary>
        /// Job Reference SourceRefType. Only used when direct fetching from work order to object
        /// </summary>
        [DataMember]
        public string SourceConnectionLuName { get; private set; }

        /// <summary>
        /// Job Reference Sourceref. Only used when direct fetching from work order to object
        /// </summary>
        [DataMember]
        public string SourceObjConnRowkey { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this current parameter is created from EI or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if created from EI; otherwise, <c>false</c>.
        /// </value>
        public bool FromEI { get; private set; }

        /// <summary>
        /// Creates an instance of <see cref="ObjectNavParam"/>.
        /// </summary>
        public ObjectNavParam()
        {
        }

        /// <summary>
        /// Initializes new ObjectNavParam from execution instance
        /// </summary>
        /// <param name="contract"></param>
        /// <param name="mchCode"></param>
        /// <returns></returns>
        public static ObjectNavParam FromExecutionInstance(string contract, string mchCode)
        {
            // Built through FromTestPoint with no test point so the contract and code are set the
            // same way as for a plain object.
            var param = FromTestPoint(contract, mchCode, null);
            // FromEI has no DataMember, so this flag is lost whenever the parameter goes through
            // data contract serialization.
            param.FromEI = true;
            return param;
        }

        /// <summary>
        /// Initializes new ObjectNavParam from object
        /// </summary>
        /// <param name="contract"></param>
        /// <param name="mchCode"></param>
        /// <param name="structureType"></param>
        /// <returns></returns>
        public static ObjectNavParam FromObject(string contract, string mchCode, StructureType? structureType = null)
        {
            // Shares FromTestPoint so object and test point parameters differ only by TestPointId
            // being null.
            return FromTestPoint(contract, mchCode, null, structureType);
        }

        /// <summary>
        /// Initializes new ObjectNavParam from task
        /// </summary>
        /// <param name="sourceConnectionLuName"></param>
        /// <param name="sourceObjConnRowkey"></param>
        /// <returns></returns>
        public static ObjectNavParam FromTask(string sourceConnectionLuName, string sourceObjConnRowkey)
        {
            // Only the job reference fields are set; MchContract and MchCode stay null, so the
            // receiving page must look the object up from the reference.
            return new ObjectNavParam
                   {
                       SourceConnectionLuName = sourceConnectionLuName,
                       SourceObjConnRowkey = sourceObjConnRowkey
                   };
        }

        /// <summary>
        /// Initializes new ObjectNavParam from TestPoint
        /// </summary>
        /// <param name="contract"></param>
        /// <param name="mchCode"></param>
        /// <param name="testPointId"></param>
        /// <param name="structureType"></param>
        /// <returns></returns>
        public static ObjectNavParam FromTestPoint(string contract, string mchCode, string testPointId, StructureType? structureType = null)
        {
            // StructureType defaults to null, which keeps it apart from any explicit structure
            // type.
            return new ObjectNavParam
                   {
                       MchCode = mchCode,
                       MchContract = contract,
                       TestPointId = testPointId,
                       StructureType = structureType
                   };
        }

        /// <summary>
        /// Initializes new ObjectNavParam from measurements
        /// </summary>
        /// <param name="contract"></param>
        /// <param name="mchCode"></param>
        /// <param name="valueseq"></param>
        /// <returns></returns>
        public static ObjectNavParam FromMeasurement(string contract, string mchCode, double valueseq)
        {
            // MeasurementValueSeq is nullable so that it is non-null only on this path.
            return new ObjectNavParam
                   {
                       MchCode = mchCode,
                       MchContract = contract,
                       MeasurementValueSeq = valueseq
                   };
        }
    }
}
