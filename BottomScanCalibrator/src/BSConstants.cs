using System;
using System.Collections.Generic;
using System.Linq;

namespace BottomScanCalibrator
{
	/// <summary>
	/// All members are static or const, so the class is used only as a holder of shared settings
	/// and never instantiated.
	/// </summary>
	public abstract class BSConstants
	{
		#region Constants
		/// <summary>
		/// Maximum allowable rotations for each stage, in degrees. These parameters are used as tolerances
		/// when checking if a reader is within spec after static calibration.
		/// You might also want to update the calibration step size after changing these!
		/// </summary>
		public const double Panmax = 1.5;
		/// <summary>
		/// Tilt shares the 1.5 degree limit with pan. Roll is held tighter at 1.0 degree.
		/// </summary>
		public const double Tiltmax = 1.5;
		public const double Rollmax = 1.0;

		/// <summary>
		/// The maximum allowed difference between actual Target Gap Center and user-entered (target) gap center position
		/// </summary>
		public const double GapCenterPositionDevMax = 50;

		/// <summary>
		/// Target DPMM for the DM475 and default belt speed.
		/// </summary>
		public const double DM475TargetDpmm = 8.24;
		/// <summary>
		/// Target DPMM for the DM474 and default belt speed.
		/// </summary>
		public const double DM474TargetDpmm = 6.76;
		/// <summary>
		/// Default belt speed for DM475 (assuming target DPMM)
		/// </summary>
		public const double DM475DefaultBeltSpeed = 2.0;
		/// <summary>
		/// Default belt speed for DM474 (assuming target DPMM)
		/// </summary>
		public const double DM474DefaultBeltSpeed = 3.0;

		/// <summary>
		/// Buffer size for image security
		/// </summary>
		public const int ImageBufferSize_b = 67108864;

		/// <summary>
		/// Threshold for deciding tag is a pass or fail
		/// </summary>
		public const double PDThreshold = 0.000045;

		/// <summary>
		/// Threshold for regional training
		/// </summary>
		public const double TrainingThreshold = 0.8;

		/// <summary>
		/// The number of rows in each ROI
		/// </summary>
		public const int RoiHeight = 2448;

		/// <summary>
		/// Number of columns to clip from each side of a FOV. This eliminates the shadowed rows on skew systems.
		/// </summary>
		public const int FovShadowClip = 10;

		/// <summary>
		/// Conversion parameter to convert belt speed entered in ft/min to mm/s. (1 m = 3.28084 ft).
		/// </summary>
		public const double BeltSpeedConversionParam = 3.28084;

		/// <summary>
		/// Resolution conversion parameter for converting dots per inch (DPI) to dots per mm (DPMM)
		/// </summary>
		public const double ResolutionConversionParam = 25.4;

		/// <summary>
		/// The timeout specified at the start of a PTP axis move.
		/// </summary>
		public const double PTPTimeout_min = 3;

		/// <summary>
		/// The default timeout to use while waiting for each perspective tool to run at the end of a full field run.
		/// If the perspective toolset is updated to run slower than expected, this can be increased in case of a Ran=false error.
		/// </summary>
		public const int DefaultPerspectiveToolTimeout_ms = 15000;

		/// <summary>
		/// Time to wait for the reader settings process to complete
		/// </summary>
		public const int ConnectionTimeout_ms = 45000;

		/// <summary>
		/// Number of CPU cores - for checking and reporting
		/// </summary>
		public const int NumCores = 1;

		/// <summary>
		/// Front gap width (front = near side of conveyor)
		/// </summary>
		public const double FrontWidth = 760 /*mm*/;
		/// <summary>
		/// Rear gap width (rear = far side of conveyor)
		/// </summary>
		public const double RearWidth = 760 /*mm*/;

		/// <summary>
		/// Distance between two camera within a leg
		/// </summary>
		public const double InterCameraPitch = 150 /*mm*/;

		/// <summary>
		/// Number of readers in a standard Bottomscan
		/// </summary>
		public const int StandardReaderCount = 4;

		/// <summary>
		/// Conveyor transfer between fronts and rears
		/// </summary>
		public const double FrontToBackLength = 297 /*mm*/;

		/// <summary>
		/// Pitch of the screws on the BS feet that adjust the conveyor height to level the conveyor
		/// </summary>
		public const double FootScrewPitch = 1.25 /*mm*/;

		/// <summary>
		/// Temporary, for testing - tells the module that the system includes a mirror so the ROI count will be reduced
		/// </summary>
		public const bool SystemIncludesMirror = true;
		#endregion //Constants

		/// <summary>
		/// Set minimum exposure to 15us on DM474 - require 16 for DM475. Either can accept a 15us exposure (see #15003).
		/// </summary>
		public const int MinExposure_us = 15;

		/// <summary>
		/// Default exposure
		/// </summary>
		public const int DefaultExposure_us = 50;

		/// <summary>
		/// Default maximum exposure
		/// </summary>
		public const int DefaultMaxExposure_us = 100;

		/// <summary>
		/// Minimum gain to set reader to
		/// </summary>
		public const double MinGain = 1;
		/// <summary>
		/// Maximum gain to set reader to
		/// </summary>
		public const double MaxGain = 2;

		/// <summary>
		/// Estimated acquisition overhead in milliseconds for every acquisition.
		/// This is the part of the acquisition time that does not increase with exposure time or sensor height.
		/// </summary>
		public const double AcquisitionOverhead_ms = 2;

		/// <summary>
		/// Estimated decode overhead time on each decode, in  milliseconds
		/// </summary>
		public const double DecoderTimeoutOverhead_ms = 20;

		/// <summary>
		/// Number of columns to exclude in the center of the ROI when committing an exposure setting.
		/// Calibration exposure time will be wrong if a splice is present.
		/// </summary>
		public const int IntervalPixelBuffer = 64;
		/// <summary>
		/// Margin on each side of a splice that will be considered a potential disruption of the train images.
		/// </summary>
		public const int IntervalPixelBufferCheckMargin = 5;
		
		/// <summary>
		/// Threshold after which system is considered 'fast'
		//  Fast systems have a hard time implementing BottomScanROICalculator.cs method.
		/// </summary>
		public const int FastSystemIntervalThreshold = 17;

		/// <summary>
		/// Setting numbers: the function of input line 0, the exposure and the gain.
		/// </summary>
		public const int TriggerInput = 2011;
		public const int Exposure = 2100;
		public const int Gain = 2101;

		/// <summary>
		/// Default name of the multi-reader group the readers of one system join.
		/// </summary>
		public const string MRSGroupName = "BottomScan";
		
		
		#region Calibration Checkerboard Definitions
		/// <summary>
		/// These are shared static instances, so every caller sees the same board definition. The
		/// readonly modifier fixes only the reference.
		/// </summary>
		public static readonly CalibrationCheckerBoard CalibrationBoard_4Camera = new CalibrationCheckerBoard { Offset = 4.5, GridPitch = 20.0, ActualSize = 175.5 };
		public static readonly CalibrationCheckerBoard CalibrationBoard_5Camera = new CalibrationCheckerBoard { Offset = 1.5, GridPitch = 20.0, ActualSize = 237.5 };
		public static readonly CalibrationCheckerBoard CalibrationBoard_6Camera = new CalibrationCheckerBoard { Offset = 4.5, GridPitch = 20.5, ActualSize = 300.5 };
		#endregion //Calibration Checkerboard Definitions

		/// <summary>
		/// Returns the expected gap center position for this system
		/// </summary>
		/// <returns>Gap center position</returns>
		public static double GetTargetGapCenterPosition(string deviceType)
		{
			if (deviceType == BSCommon.DM475_DEVICE_TYPE)
			{
				return 1024;
			}
			else if (deviceType == BSCommon.DM474_DEVICE_TYPE)
			{
				return 768;
			}
			else if (deviceType == BSCommon.DM472_DEVICE_TYPE)
			{
				return 600;
			}
			else
			{
				// Unknown device types fall back to the DM474 value of 768, not to 0 as the sensor
				// getters do.
				return 768;
			}
		}


		/// <summary>
		/// Returns the sensor height for the appropriate camera
		/// </summary>
		/// <param name="deviceType"></param>
		/// <returns></returns>
		public static int GetSensorHeight(string deviceType)
		{
			int sensorHeight;
			if (deviceType == BSCommon.DM475_DEVICE_TYPE)
			{
				sensorHeight = 2048;
			}
			else if (deviceType == BSCommon.DM474_DEVICE_TYPE)
			{
				sensorHeight = 1536;
			}
			else if (deviceType == BSCommon.DM472_DEVICE_TYPE)
			{
				sensorHeight = 1200;
			}
			else
			{
				// Unknown device types yield 0 here. Callers that scale or divide by the sensor
				// height need to handle a zero result.
				sensorHeight = 0;
			}

			return sensorHeight;
		}

		/// <summary>
		/// Returns the sensor width for the appropriate camera
		/// </summary>
		/// <param name="deviceType"></param>
		/// <returns></returns>
		public static int GetSensorWidth(string deviceType)
		{
			int sensorWidth;
			if (deviceType == BSCommon.DM475_DEVICE_TYPE)
			{
				// The DM475 width is tied to RoiHeight (2448), so changing RoiHeight also changes
				// the DM475 sensor width.
				sensorWidth = RoiHeight;
			}
			else if (deviceType == BSCommon.DM474_DEVICE_TYPE)
			{
				sensorWidth = 2048;
			}
			else if (deviceType == BSCommon.DM472_DEVICE_TYPE)
			{
				sensorWidth = 1200;
			}
			else
			{
				// Unknown device types yield 0 here, just as GetSensorHeight does.
				sensorWidth = 0;
			}

			return sensorWidth;
		}

		/// <summary>
		/// Returns the total readout time overhead (sensor reset and readout time) for the appropriate camera.
		/// This is NOT the time it takes to read out the full sensor.
		/// </summary>
		/// <param name="deviceType"></param>
		/// <returns></returns>
		public static double GetAcquisitionOverheadTime_us(string deviceType)
		{
			double sensorTime_us;
			if (deviceType == BSCommon.DM475_DEVICE_TYPE)
			{
				sensorTime_us = 1241.452;
			}
			else if (deviceType == BSCommon.DM474_DEVICE_TYPE)
			{
				sensorTime_us = 1205.092;
			}
			else
			{
				// Only DM475 and DM474 have timings. DM472 and any other type get 0, even though
				// DM472 has sensor sizes defined above.
				sensorTime_us = 0;
			}

			return sensorTime_us;
		}

		/// <summary>
		/// Returns the readout time for a single row on the sensor for the appropriate camera.
		/// </summary>
		/// <param name="deviceType"></param>
		/// <returns></returns>
		public static double GetSensorRowTime_us(string deviceType)
		{
			double rowTime_us;
			if (deviceType == BSCommon.DM475_DEVICE_TYPE)
			{
				rowTime_us = 13.414;
			}
			else if (deviceType == BSCommon.DM474_DEVICE_TYPE)
			{
				rowTime_us = 11.394;
			}
			else
			{
				// DM472 and unknown types get 0. A row time of 0 makes any row-count-based readout
				// estimate collapse to the fixed overhead alone.
				rowTime_us = 0;
			}

			return rowTime_us;
		}

		/// <summary>
		/// Returns the minimum decode time of any DataMan code.
		/// This overhead is not accounted for.
		/// </summary>
		/// <param name="deviceType"></param>
		/// <returns></returns>
		public static double GetMinDecodeTime_ms(string deviceType)
		{
			// The value is held as whole milliseconds and widened to double on return. Any
			// fractional decode time added here would be truncated.
			int time_ms;
			if (deviceType == BSCommon.DM475_DEVICE_TYPE)
			{
				time_ms = 35;
			}
			else if (deviceType == BSCommon.DM474_DEVICE_TYPE)
			{
				time_ms = 25;
			}
			else
			{
				// DM472 and unknown types report no minimum decode time.
				time_ms = 0;
			}

			return time_ms;
		}

		#region Enumerators
		/// <summary>
		/// Points on the camera legs at which readers are found.
		/// </summary>
		public enum SystemLegs
		{
			/// <summary>
			/// Leg numbering starts at 1, so casting a zero-based index to SystemLegs gives an
			/// undefined member.
			/// </summary>
			Leg1 = 1,
			Leg2 = 2,
			Leg3 = 3,
			Leg4 = 4,
		}

		/// <summary>
		/// ReadersConnected has the highest value even though it is not a calibration stage, so
		/// ordering comparisons on AppState do not follow the calibration sequence.
		/// </summary>
		public enum AppState
		{
			NothingInProgress = 0,
			StaticInProgress = 1,
			DynamicInProgress = 2,
			ReadersConnected = 3
		}

		public enum ErrorSeverity
		{
			Notice,
			Warn,
			Critical
		}
		#endregion //Enumerators
	}

	/// <summary>
	/// Structure containing angle settings for the Bottomscan conveyor
	/// </summary>
	public class BSCalibratorAngleSet
	{
		/// <summary>
		/// Conveyor roll (degrees). Rotation of conveyor about its centerline.
		/// </summary>
		public double ConveyorRoll;
		/// <summary>
		/// Conveyor pan (degrees). Rotation of conveyor about a vertical line.
		/// </summary>
		public double Pan;
		/// <summary>
		/// Conveyor tilt (degrees). Rotation of conveyor about a line tangent to
		/// the top of the conveyor surface.
		/// </summary>
		public double Tilt;

		public BSCalibratorAngleSet()
		{
			// Every angle starts as NaN to mark it as not yet measured. DeviceToleranceStatus then
			// reports Undefined rather than Pass for a set whose angles were never filled in.
			ConveyorRoll = Pan = Tilt = double.NaN;
		}
	}

	/// <summary>
	/// Structure containing results of a static calibrator angle calculation
	/// </summary>
	public class BSCalibratorResult
	{
		readonly BSCalibratorAngleSet _angles;
		readonly double _dpi;
		readonly double _targetDpi, _targetDpiThreshold, _targCenter;
		readonly int _fovCenter;
		readonly List<int> _usableFov;
		readonly bool _enforcePosition;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="angles"></param>
		/// <param name="checkerRoll"></param>
		/// <param name="dpi"></param>
		/// <param name="targetDpi"></param>
		/// <param name="targetDpiThreshold"></param>
		/// <param name="targCenter"></param>
		/// <param name="fovCenter"></param>
		/// <param name="usableFov"></param>
		/// <param name="enforcePosition"></param>
		public BSCalibratorResult(BSCalibratorAngleSet angles, double checkerRoll, double dpi, double targetDpi, double targetDpiThreshold,
			double targCenter, int fovCenter, List<int> usableFov, bool enforcePosition)
		{
			_angles = angles;
			_dpi = dpi;
			_targetDpi = targetDpi;
			_targetDpiThreshold = targetDpiThreshold;
			_targCenter = targCenter;
			_fovCenter = fovCenter;
			// The caller's list is kept by reference, so later changes to it show through
			// UsableFov.
			_usableFov = usableFov;
			_enforcePosition = enforcePosition;
		}

		/// <summary>
		/// Angles to use when setting axis positions
		/// </summary>
		public BSCalibratorAngleSet Angles { get { return _angles; } }

		/// <summary>
		/// DPMM value returned on last calibration calculation
		/// </summary>
		public double DPMM { get { return DPI / BSConstants.ResolutionConversionParam; } }

		/// <summary>
		/// DPI value returned on last calibration calculation
		/// </summary>
		public double DPI { get { return _dpi; } }

		/// <summary>
		/// DPI target
		/// </summary>
		public double TargetDPI { get { return _targetDpi; } }
		/// <summary>
		/// DPMM target
		/// </summary>
		public double TargetDPMM { get { return TargetDPI / BSConstants.ResolutionConversionParam; } }

		/// <summary>
		/// Target DPI threshold
		/// </summary>
		public double TargetDPIThreshold { get { return _targetDpiThreshold; } }
		/// <summary>
		/// Target DPMM threshold
		/// </summary>
		public double TargetDPMMThreshold { get { return TargetDPIThreshold / BSConstants.ResolutionConversionParam; } }

		/// <summary>
		/// User-entered (target) gap center position
		/// </summary>
		public double TargetGapCenterPosition { get { return _targCenter; } }

		/// <summary>
		/// Center image column for readers
		/// </summary>
		public int FovCenter { get { return _fovCenter; } }

		/// <summary>
		/// Columns that can be used by image processing
		/// </summary>
		public List<int> UsableFov { get { return _usableFov; } }
		
		/// <summary>
		/// This is stored and exposed as given. DeviceToleranceStatus does not consult it, and the
		/// gap center position is not part of the pass or fail decision.
		/// </summary>
		public bool EnforcePosition { get { return _enforcePosition; } }

		/// <summary>
		/// Evaluate the value of the result structure, judging whether or not the
		/// resolution and skew angles are within specification.
		/// </summary>
		public BSToleranceStatus DeviceToleranceStatus
		{
			get
			{
				// Fail flags are OR-ed onto this starting value, so several failures can be
				// reported at once. Pass is assigned only when no limit was exceeded and every
				// value is a real number.
				BSToleranceStatus status = BSToleranceStatus.Undefined;

				// The comparison is strict, so an angle of exactly Panmax (1.5 degrees) is still
				// within tolerance. The same applies to tilt and roll.
				if (Math.Abs(Angles.Pan) > BSConstants.Panmax)
				{
					status |= BSToleranceStatus.FailPan;
				}
				if (Math.Abs(Angles.Tilt) > BSConstants.Tiltmax)
				{
					status |= BSToleranceStatus.FailTilt;
				}
				if (Math.Abs(Angles.ConveyorRoll) > BSConstants.Rollmax)
				{
					status |= BSToleranceStatus.FailRoll;
				}
				// The resolution is judged in DPMM on both sides. For example, a target of 209.296
				// DPI is 8.24 DPMM, and with a 0.1 DPMM threshold a measured 8.35 fails while 8.30
				// passes. A difference exactly equal to the threshold passes.
				if (Math.Abs(DPMM - TargetDPMM) > TargetDPMMThreshold)
				{
					status |= BSToleranceStatus.FailResolution;
				}
				if (status == BSToleranceStatus.Undefined)
				{
					// NaN compares false against every limit above, so an unmeasured angle or DPMM
					// never sets a fail flag. This second check keeps such a result at Undefined
					// instead of reporting Pass.
					if (double.IsNaN(Angles.Tilt) || double.IsNaN(Angles.Pan) || double.IsNaN(Angles.ConveyorRoll) || double.IsNaN(DPMM))
					{
						status = BSToleranceStatus.Undefined;
					}
					else
					{
						status = BSToleranceStatus.Pass;
					}
				}

				return status;
			}
		}

	}
}
