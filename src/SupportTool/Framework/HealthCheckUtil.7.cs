/*
 * Evaluates registry-backed health checks by reading one value from HKLM or HKCU, storing it in
 * CurrentValue and mapping it to a Green, Yellow or Red status. Each method first picks the key to
 * read: CustomRegistryKey, unless that key or its value is missing and RegistryKey exists. String
 * and value checks compare for equality with the thresholds, while range checks treat GreenValue
 * and YellowValue as upper bounds. When no value is found, the status falls back to a default.
 * Each method mutates and returns the HealthCheck it was given.
 */
using System;
using SupportToolLib;
using SupportToolLib.Models.v2;
using Microsoft.Win32;
using System.Management;

namespace SupportTool.Framework
{
	internal static partial class HealthCheckUtil
	{
		private static HealthCheck LocalMachineUInt32RangeCheck(HealthCheck health, RegistryView regBitness)
		{
			// Only the 32-bit view sets the flag; other views leave IsHKLM32bit as it was rather
			// than clearing it.
			if(regBitness == RegistryView.Registry32)
			{
				health.IsHKLM32bit = true;
			}
			string regKey = health.CustomRegistryKey;
			// Example: the custom key exists without the value and RegistryKey exists, so
			// RegistryKey is read; if RegistryKey is missing too, regKey stays custom and the next
			// check takes the not-found branch.
			if(!RegKeyUtil.HKLMExists(health.CustomRegistryKey, regBitness) || (RegKeyUtil.HKLMExists(health.CustomRegistryKey, regBitness) && !RegKeyUtil.HKLMValueExists(regKey, health.RegistryValue, regBitness)))
			{
				if(RegKeyUtil.HKLMExists(health.RegistryKey, regBitness))
				{
					regKey = health.RegistryKey;
				}
			}
			if(RegKeyUtil.HKLMValueExists(regKey, health.RegistryValue, regBitness))
			{
				var regValue = RegKeyUtil.GetLocalMachineUInt32(regKey, health.RegistryValue, regBitness);
				health.CurrentValue = regValue.ToString();
				// Range example with GreenValue "5" and YellowValue "10": 3 gives Green, 7 gives
				// Yellow, 12 gives Red through either later branch. A non-numeric threshold makes
				// int.Parse throw FormatException.
				if(regValue <= int.Parse(health.GreenValue))
				{
					health.Status = HealthCheckStatus.Green;
				}
				else if(regValue > int.Parse(health.GreenValue) && regValue <= int.Parse(health.YellowValue))
				{
					health.Status = HealthCheckStatus.Yellow;
				}
				else if(regValue == int.Parse(health.RedValue))
				{
					health.Status = HealthCheckStatus.Red;
				}
				else
				{
					health.Status = HealthCheckStatus.Red;
				}
			}
			else
			{
				// Assume green is desired if the registry value doesn't exist
				health.Status = HealthCheckStatus.Green;
				// Only a plain Registry check with a blank CurrentValue is retyped, so a
				// CurrentValue set before the call keeps the original type.
				if(health.Type == HealthCheckType.Registry && string.IsNullOrWhiteSpace(health.CurrentValue))
				{
					health.Type = HealthCheckType.RegistryNoCurrentValue;
				}
			}
			return health;
		}

		private static HealthCheck CurrentUserStringValueCheck(HealthCheck health)
		{
			string regKey = health.CustomRegistryKey;
			if(!RegKeyUtil.HKCUExists(health.CustomRegistryKey) || (RegKeyUtil.HKCUExists(health.CustomRegistryKey) && !RegKeyUtil.HKCUValueExists(regKey, health.RegistryValue)))
			{
				if(RegKeyUtil.HKCUExists(health.RegistryKey))
				{
					regKey = health.RegistryKey;
				}
			}
			if(RegKeyUtil.HKCUValueExists(regKey, health.RegistryValue))
			{
				// The stored value is lowercased before the ordinal, case-sensitive comparisons,
				// so each threshold matches only if it is written in lowercase; any value matching
				// none of them ends Red.
				health.CurrentValue = RegKeyUtil.GetCurrentUserString(regKey, health.RegistryValue).ToLower();
				if(health.CurrentValue == health.GreenValue)
				{
					health.Status = HealthCheckStatus.Green;
				}
				else if(health.CurrentValue == health.YellowValue)
				{
					health.Status = HealthCheckStatus.Yellow;
				}
				else if(health.CurrentValue == health.RedValue)
				{
					health.Status = HealthCheckStatus.Red;
				}
				else
				{
					health.Status = HealthCheckStatus.Red;
				}
			}
			else
			{
				// Assume green is desired if the registry value doesn't exist
				health.Status = HealthCheckStatus.Green;
				if(health.Type == HealthCheckType.Registry && string.IsNullOrWhiteSpace(health.CurrentValue))
				{
					health.Type = HealthCheckType.RegistryNoCurrentValue;
				}
			}

			return health;
		}

		/// <summary>
		/// Keeps the string check's rule that a missing value counts as Green.
		/// </summary>
		private static HealthCheck CurrentUserUInt32ValueCheck(HealthCheck health)
		{
			return CurrentUserUInt32ValueCheck(health, HealthCheckStatus.Green);
		}

		/// <summary>
		/// defaultStatus lets the caller decide what an absent value means, instead of assuming
		/// Green.
		/// </summary>
		private static HealthCheck CurrentUserUInt32ValueCheck(HealthCheck health, HealthCheckStatus defaultStatus)
		{
			string regKey = health.CustomRegistryKey;
			if(!RegKeyUtil.HKCUExists(health.CustomRegistryKey) || (RegKeyUtil.HKCUExists(health.CustomRegistryKey) && !RegKeyUtil.HKCUValueExists(regKey, health.RegistryValue)))
			{
				if(RegKeyUtil.HKCUExists(health.RegistryKey))
				{
					regKey = health.RegistryKey;
				}
			}
			if(RegKeyUtil.HKCUValueExists(regKey, health.RegistryValue))
			{
				var regValue = RegKeyUtil.GetCurrentUserUInt32(regKey, health.RegistryValue);
				health.CurrentValue = regValue.ToString();
				// Exact matching, e.g. GreenValue "1" and YellowValue "2": 1 gives Green, 2 gives
				// Yellow, 0 gives Red. YellowValue and RedValue are parsed only when the earlier
				// comparison fails.
				if(regValue == int.Parse(health.GreenValue))
				{
					health.Status = HealthCheckStatus.Green;
				}
				else if(regValue == int.Parse(health.YellowValue))
				{
					health.Status = HealthCheckStatus.Yellow;
				}
				else if(regValue == int.Parse(health.RedValue))
				{
					health.Status = HealthCheckStatus.Red;
				}
				else
				{
					health.Status = HealthCheckStatus.Red;
				}
			}
			else
			{
				// Reached when neither key holds the value; the caller-supplied status replaces
				// the fixed Green used by the string check.
				health.Status = defaultStatus;
				if(health.Type == HealthCheckType.Registry && string.IsNullOrWhiteSpace(health.CurrentValue))
				{
					health.Type = HealthCheckType.RegistryNoCurrentValue;
				}
			}
			return health;
		}

		private static HealthCheck CurrentUserUInt32RangeCheck(HealthCheck health)
		{
			return CurrentUserUInt32RangeCheck(health, HealthCheckStatus.Green);
		}

		/// <summary>
		/// Same upper-bound ranges as the HKLM range check, but reads HKCU with no bitness choice
		/// and takes its missing-value status from the caller.
		/// </summary>
		private static HealthCheck CurrentUserUInt32RangeCheck(HealthCheck health, HealthCheckStatus defaultStatus)
		{
			string regKey = health.CustomRegistryKey;
			if(!RegKeyUtil.HKCUExists(health.CustomRegistryKey) || (RegKeyUtil.HKCUExists(health.CustomRegistryKey) && !RegKeyUtil.HKCUValueExists(regKey, health.RegistryValue)))
			{
				if(RegKeyUtil.HKCUExists(health.RegistryKey))
				{
					regKey = health.RegistryKey;
				}
			}
			if(RegKeyUtil.HKCUValueExists(regKey, health.RegistryValue))
			{
				var regValue = RegKeyUtil.GetCurrentUserUInt32(regKey, health.RegistryValue);
				health.CurrentValue = regValue.ToString();
				if(regValue <= int.Parse(health.GreenValue))
				{
					health.Status = HealthCheckStatus.Green;
				}
				else if(regValue > int.Parse(health.GreenValue) && regValue <= int.Parse(health.YellowValue))
				{
					health.Status = HealthCheckStatus.Yellow;
				}
				else if(regValue == int.Parse(health.RedValue))
				{
					health.Status = HealthCheckStatus.Red;
				}
				else
				{
					health.Status = HealthCheckStatus.Red;
				}
			}
			else
			{
				health.Status = defaultStatus;
				// Retyping here depends on the incoming CurrentValue, which this method never sets
				// on this branch.
				if(health.Type == HealthCheckType.Registry && string.IsNullOrWhiteSpace(health.CurrentValue))
				{
					health.Type = HealthCheckType.RegistryNoCurrentValue;
				}
			}
			return health;
		}
	}
}
