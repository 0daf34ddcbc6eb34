namespace TalviMex.Manager
{
    /// <summary>
    /// Kind of all units
    /// </summary>
    public enum UnitType : int
    {
        /// <summary>
        /// All units
        /// </summary>
        All = 91,
        /// <summary>
        /// The acceleration unit
        /// </summary>
        Acceleration = 250,
        /// <summary>
        /// The activity unit
        /// </summary>
        Activity = 251,
        /// <summary>
        /// The angle unit
        /// </summary>
        Angle = 252,
        /// <summary>
        /// The area unit
        /// </summary>
        Area = 253,
        /// <summary>
        /// The capacitance unit
        /// </summary>
        Capacitance = 254,
        /// <summary>
        /// The catalytic activity unit
        /// </summary>
        CatalyticActivity = 255,
        /// <summary>
        /// The charge unit
        /// </summary>
        Charge = 256,
        /// <summary>
        /// The conductance unit
        /// </summary>
        Conductance = 257,
        /// <summary>
        /// The dose unit
        /// </summary>
        Dose = 258,
        /// <summary>
        /// The electric current unit
        /// </summary>
        ElectricCurrent = 259,
        /// <summary>
        /// The energy unit
        /// </summary>
        Energy = 260,
        /// <summary>
        /// The flow rate unit
        /// </summary>
        FlowRate = 261,
        /// <summary>
        /// The force unit
        /// </summary>
        Force = 262,
        /// <summary>
        /// The density of force unit (<code>N/m^3</code>)
        /// </summary>
        ForceDensity = 263,
        /// <summary>
        /// The force per length unit
        /// </summary>
        ForcePerLength = 264,
        /// <summary>
        /// The frequency unit
        /// </summary>
        Frequency = 265,
        /// <summary>
        /// The illuminance unit
        /// </summary>
        Illuminance = 266,
        /// <summary>
        /// The inductance unit
        /// </summary>
        Inductance = 267,
        /// <summary>
        /// The information unit
        /// </summary>
        Information = 423,
        /// <summary>
        /// The length unit
        /// </summary>
        Length = 268,
        /// <summary>
        /// The luminous intensity unit
        /// </summary>
        LuminousIntensity = 269,
        /// <summary>
        /// The magnetic field strength unit
        /// </summary>
        MagneticFieldStrength = 270,
        /// <summary>
        /// The magnetic flux unit
        /// </summary>
        MagneticFlux = 271,
        /// <summary>
        /// The magnetic flux density unit
        /// </summary>
        MagneticFluxDensity = 272,
        /// <summary>
        /// The mass unit
        /// </summary>
        Mass = 273,
        /// <summary>
        /// The monetary unit
        /// </summary>
        Money = 274,
        /// <summary>
        /// The permeability unit
        /// </summary>
        Permeability = 275,
        /// <summary>
        /// The permittivity unit
        /// </summary>
        Permittivity = 276,
        /// <summary>
        /// The potential unit
        /// </summary>
        Potential = 277,
        /// <summary>
        /// The power unit
        /// </summary>
        Power = 278,
        /// <summary>
        /// The pressure unit
        /// </summary>
        Pressure = 279,
        /// <summary>
        /// The resistance unit
        /// </summary>
        Resistance = 280,
        /// <summary>
        /// The resolution unit
        /// </summary>
        Resolution = 281,
        /// <summary>
        /// The substance unit
        /// </summary>
        Substance = 282,
        /// <summary>
        /// The temperature unit
        /// </summary>
        Temperature = 283,
        /// <summary>
        /// The time unit
        /// </summary>
        Time = 284,
        /// <summary>
        /// The torgue unit (<code>Nm</code>)
        /// </summary>
        Torgue = 285,
        /// <summary>
        /// The velocity unit
        /// </summary>
        Velocity = 286,
        /// <summary>
        /// The viscosity dynamic unit
        /// </summary>
        ViscosityDynamic = 287,
        /// <summary>
        /// The viscosity kinematic unit
        /// </summary>
        ViscosityKinematic = 288,
        /// <summary>
        /// The volume unit
        /// </summary>
        Volume = 289,
    }
}
