/*
 * Converts history log entries, or random test samples, into ChartDataModel readings clamped to
 * plotting ranges, then into CharNormalDataModel points for the chart. CreateData reads each
 * parameter through the ConvertTo helpers, which clamp temperatures to -35..100, voltages to
 * 0..3.3 and Taho values to 0..5000, and map nonzero integer flags to true. Nullable extras fall
 * back to 0. NormalizeData then lifts the four flags into separate bands, copies the rest and
 * keeps the sample's time stamp. The only shared state is a single Random used by
 * CreateRandomData.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using Valbetra.Dornezo.Rtdb.Logs;

    public static class ChartDataFactory
    {
        public const int ChartMaxValue = 10000;

        public const int ChartMinValue = 0;

        /// <summary>
        /// Temperature clamp range used by ConvertToTemp. CreateRandomData only scales by
        /// MaxTemper, so its random temperatures fall in 0..100 and are never below zero.
        /// </summary>
        public const double MaxTemper = 100.0;
        public const double MinTemper = -35.0;
        /// <summary>
        /// Voltage clamp range used by ConvertToVoltage, and the scale for random pressure inputs.
        /// </summary>
        public const double MaxVolt = 3.3;
        public const double MinVolt = 0.0;
        private static readonly Random random = new Random();

        public static CharNormalDataModel NormalizeData(ChartDataModel cdm)
        {
            // Each flag becomes 0 or 1 plus its own offset, so HALByp_F plots at 3 or 4, HALByp_R
            // at 5 or 6, HALDI1 at 9 or 10 and HALDI2 at 11 or 12. The bands never overlap, which
            // keeps the four step traces apart on one axis. The last four values are copied as
            // they are.
            var model = new CharNormalDataModel
                        {
                            HALByp_F = NormalBool(cdm.HALByp_F) + 3,
                            HALByp_R = NormalBool(cdm.HALByp_R) + 5,
                            HALDI1 = NormalBool(cdm.HALDI1) + 9,
                            HALDI2 = NormalBool(cdm.HALDI2) + 11,
                            RamIdxT5 = NormalTemp(cdm.RamIdxT5),
                            RamIdxT1 = NormalTemp(cdm.RamIdxT1),
                            RamIdxT2 = NormalTemp(cdm.RamIdxT2),
                            RamIdxT3 = NormalTemp(cdm.RamIdxT3),
                            RamIdxT4 = NormalTemp(cdm.RamIdxT4),

                            HALPressIN1 = NormalVoltage(cdm.HALPressIN1),
                            HALPressIN2 = NormalVoltage(cdm.HALPressIN2),

                            HALTaho1 = NormalTaho(cdm.HALTaho1),
                            HALTaho2 = NormalTaho(cdm.HALTaho2),

                            RamIdxRh3Corrected = cdm.RamIdxRh3Corrected,
                            VOC = cdm.VOC,
                            HACCO2Val = cdm.HACCO2Val,
                            PreheaterDutyCycle = cdm.PreheaterDutyCycle,
                        };
            // The time stamp is set through SetTimeStamp rather than the initializer.
            // ChartViewModel later reads it back as TimeStampValue for its page labels.
            model.SetTimeStamp(cdm.TimeStamp);
            return model;
        }

        /// <summary>
        /// Returns the value unchanged, because range limiting for temperatures already happened in
        /// ConvertToTemp.
        /// </summary>
        public static double NormalTemp(double temp)
        {
            return temp;
        }

        /// <summary>
        /// Returns the value unchanged, because ConvertToVoltage already clamped it.
        /// </summary>
        public static double NormalVoltage(double volt)
        {
            return volt;
        }

        /// <summary>
        /// true gives 1 and false gives 0; NormalizeData then adds the band offset.
        /// </summary>
        public static double NormalBool(bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>
        /// Casts the enum to its underlying int, then to double, so a member with value 3 plots as
        /// 3.0.
        /// </summary>
        public static double NormalError(TemperatureErrors error)
        {
            return Convert.ToDouble((int)error);
        }

        /// <summary>
        /// Returns the value unchanged, because ConvertToTaho already clamped it to 0..5000.
        /// </summary>
        public static double NormalTaho(double value)
        {
            return value;
        }

        /// <summary>
        /// Builds a sample stamped with the current local time. Each flag is true with roughly even
        /// odds. Temperatures fall in 0..100, pressures in 0..3.3 and Taho values in 0..5000. The
        /// next three extras fall in 0..1000 and PreheaterDutyCycle in 0..10000. NextDouble is
        /// always below 1, so the upper bounds are never reached.
        /// </summary>
        internal static ChartDataModel CreateRandomData()
        {
            return new ChartDataModel
                        {
                            TimeStamp = DateTime.Now,

                            HALByp_F = (random.NextDouble() > 0.5),
                            HALByp_R = (random.NextDouble() > 0.5),
                            HALDI1 = (random.NextDouble() > 0.5),
                            HALDI2 = (random.NextDouble() > 0.5),
                            // degrees
                            RamIdxT5 = random.NextDouble() * MaxTemper,
                            RamIdxT1 = random.NextDouble() * MaxTemper,
                            RamIdxT2 = random.NextDouble() * MaxTemper,
                            RamIdxT3 = random.NextDouble() * MaxTemper,
                            RamIdxT4 = random.NextDouble() * MaxTemper,
                            // volts
                            HALPressIN1 = random.NextDouble() * MaxVolt,
                            HALPressIN2 = random.NextDouble() * MaxVolt,
                            // rpms
                            HALTaho1 = random.NextDouble() * 5000,
                            HALTaho2 = random.NextDouble() * 5000,

                            RamIdxRh3Corrected = random.NextDouble() * 1000,
                            VOC = random.NextDouble() * 1000,
                            HACCO2Val = random.NextDouble() * 1000,
                            PreheaterDutyCycle = random.NextDouble() * 10000,
                        };
        }

        /// <summary>
        /// Throws ArgumentNullException for a null entry. Otherwise each flag, temperature, voltage
        /// and Taho parameter goes through its ConvertTo helper, and each of the four nullable
        /// extras is taken as its value, or 0 when it has none.
        /// </summary>
        public static ChartDataModel CreateData(HistoryLogEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            return new ChartDataModel
                      {
                          TimeStamp = entry.TimeStamp,
                          HALByp_F = ConvertToBool(entry.HALByp_F),
                          HALByp_R = ConvertToBool(entry.HALByp_R),
                          HALDI1 = ConvertToBool(entry.HALDI1),
                          HALDI2 = ConvertToBool(entry.HALDI2),
                          RamIdxT5 = ConvertToTemp(entry.RamIdxT5),
                          RamIdxT1 = ConvertToTemp(entry.RamIdxT1),
                          RamIdxT2 = ConvertToTemp(entry.RamIdxT2),
                          RamIdxT3 = ConvertToTemp(entry.RamIdxT3),
                          RamIdxT4 = ConvertToTemp(entry.RamIdxT4),
                          HALPressIN1 = ConvertToVoltage(entry.HALPressIN1),
                          HALPressIN2 = ConvertToVoltage(entry.HALPressIN2),
                          HALTaho1 = ConvertToTaho(entry.HALTaho1),
                          HALTaho2 = ConvertToTaho(entry.HALTaho2),

                          RamIdxRh3Corrected = entry.RamIdxRh3Corrected == null ? 0 : entry.RamIdxRh3Corrected.Value,
                          VOC = entry.VOC == null ? 0 : entry.VOC.Value,
                          HACCO2Val = entry.HACCO2Val == null ? 0 : entry.HACCO2Val.Value,
                          PreheaterDutyCycle = entry.PreheaterDutyCycle == null ? 0 : entry.PreheaterDutyCycle.Value,
                      };
        }

        /// <summary>
        /// Any nonzero value counts as true, so 1 and 2 both give true.
        /// </summary>
        public static bool ConvertToBool(UIntParam prm)
        {
            return prm.Value != 0;
        }

        /// <summary>
        /// Casts the raw value through int to the enum; a number with no named member still comes
        /// back as that number typed as the enum.
        /// </summary>
        public static TemperatureErrors ConvertToTempError(UIntParam prm)
        {
            return (TemperatureErrors)(int)prm.Value;
        }

        /// <summary>
        /// Clamps to 0..5000: 6200 gives 5000, -3 gives 0, and 1800 stays 1800.
        /// </summary>
        public static double ConvertToTaho(FloatParam prm)
        {
            var value = prm.Value;

            if (value > 5000)
            {
                return 5000;
            }

            if (value < 0)
            {
                return 0;
            }

            return value;
        }

        /// <summary>
        /// Clamped to MinVolt..MaxVolt; a 4.1 V reading plots as 3.3.
        /// </summary>
        public static double ConvertToVoltage(FloatParam prm)
        {
            var value = prm.Value;

            if (value > MaxVolt)
            {
                return MaxVolt;
            }

            // Readings on the low side are clamped too: -0.2 gives MinVolt, 0.0.
            if (value < MinVolt)
            {
                return MinVolt;
            }

            return value;
        }

        /// <summary>
        /// Clamps to MinTemper..MaxTemper: 120 gives 100.0, -40 gives -35.0, and 21.5 passes
        /// through.
        /// </summary>
        public static double ConvertToTemp(FloatParam prm)
        {
            var value = prm.Value;

            if (value > MaxTemper)
            {
                return MaxTemper;
            }

            if (value < MinTemper)
            {
                return MinTemper;
            }
            
            return value;
        }
    }
}
