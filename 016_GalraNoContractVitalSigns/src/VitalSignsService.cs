/*
 * Defines the WCF data contract for one set of vital-sign measurements, enums naming the unit each
 * measurement is recorded in, and a service contract whose single operation returns the most
 * recent set for a person's Guid. Callers read each numeric field together with its matching units
 * field, since the value alone does not fix its scale.
 */
using System;
using GalraNo.iFX.Contract;
using System.ServiceModel;
using System.Runtime.Serialization;




namespace GalraNo.Contract.VitalSigns
{
    /// <summary>
    /// Enum members are serialized by name under this contract name and namespace, so renaming a
    /// member or the contract changes the wire format.
    /// </summary>
    [DataContract(Name = "HeightUnits", Namespace = "GalraNo.Contract.VitalSigns")]
    public enum HeightUnits
    {
        [EnumMember]
        Inches,
        [EnumMember]
        CentiMeters

    }


    [DataContract(Name = "WeightUnits", Namespace = "GalraNo.Contract.VitalSigns")]
    public enum WeightUnits
    {
        [EnumMember]
        Pounds,
        [EnumMember]
        KiloGrams

    }

    [DataContract(Name = "TempuratureUnits", Namespace = "GalraNo.Contract.VitalSigns")]
    public enum TempuratureUnits
    {
        [EnumMember]
        Fahrenheit,
        [EnumMember]
        Celsius

    }

    [DataContract(Name = "VitalSigns", Namespace="GalraNo.Contract.VitalSigns")]
    public class VitalSigns : System.Runtime.Serialization.IExtensibleDataObject
    {
        /// <summary>
        /// Holds any members received that this class does not declare, so they survive a round
        /// trip through it.
        /// </summary>
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {get;set;}

        [DataMember]
        public System.Guid SequenceNumber {get;set;}

        [DataMember]
        public System.Guid EncounterId { get; set; }
        
        [DataMember]
        public bool MetricUnitsIndicator { get; set; }
        
        [DataMember]
        public System.DateTime MeasurementDate { get; set; }

        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public HeightUnits HeightUnits { get; set; }

        [DataMember]
        public double Weight { get; set; }

        [DataMember]
        public WeightUnits WeightUnits { get; set; }

        [DataMember]
        public double HeadCircumference { get; set; }

        /// <summary>
        /// Head circumference reuses HeightUnits, so it is given in inches or centimeters.
        /// </summary>
        [DataMember]
        public HeightUnits HeadCircumferenceUnits { get; set; }

        [DataMember]
        public double Tempurature { get; set; }

        [DataMember]
        public TempuratureUnits TempuratureUnits { get; set; }

        [DataMember]
        public int SystolicBloodPressure { get; set; }

        [DataMember]
        public int DiastolicBloodPressure { get; set; }

        [DataMember]
        public double BMI { get; set; }

        [DataMember]
        public int PulseRate { get; set; }
        
    }

    
    [ServiceContract (Namespace = "http://www.galrano.com")]
    public interface IVitalSigns : IService
    {
        [OperationContract]
        VitalSigns GetLatestVitalSigns(System.Guid personId);


    }
}
