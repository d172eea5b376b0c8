/*
 * Writes camera frames to an ADV video file through AdvLib. The caller fills the public metadata
 * and camera-setting fields, then calls m_InitFileName to build the path and m_CreateADV to
 * configure and start the recorder. After that, m_AddFrame is called once per frame and
 * m_CloseFile stops the recording. The recorder, status entry and pixel layout are all set up in
 * m_CreateADV and reused for every frame, so settings must be in place before that call.
 */
using System;
using System.Linq;

using AdvLib;

namespace SyreMex
{
	internal class ADVWriter

	{

		public string TelescopeName = "";
		public string CameraModel = "";
		public string RecorderName = "SyreMex";
		public string RecorderVersion = "1.9.2";
		public string RecorderTimerFirmwareVersion = "a.b.c";
		public string CameraSerialNumber = "Unknown";
		public string CameraVendorNumber = "Unknown";
		public string CameraSensorInfo = "Unknown";
		public string CameraSensorResolution = "Unknown";
		public string CameraFirmwareVersion = "Unknown";
		public string CameraFirmwareBuildTime = "Unknown";
		public string CameraDriverVersion = "Unknown";
		public string FilterName = "";
		public string filename = "";
			
		public AdvRecorder recorder;
		/// <summary>
		/// A single status entry is filled once in m_CreateADV and attached unchanged to every
		/// frame written by m_AddFrame.
		/// </summary>
		AdvStatusEntry status;
		AdvImageData ImageData;

		public string FL;
		public string FD;
		public string DigitalSampling;
		public string HDR;
		public string OpticalResolution;

		public float Gain;
		public float Gamma;
		public float Exposure;
		public float Black;

		public string FileName;

		public void m_InitFileName(string Directory)
		{

			// Produces a path of the form Directory\yyyy-MM-dd_T_HH-mm-ss-ffff_FilterName.adv from
			// the local clock. Milliseconds are zero-padded to four digits, so 37 ms becomes
			// "0037". FilterName must be set before this call, because it is read here.
			FileName = Directory + "\\"
				+ string.Format("{0:0000}", DateTime.Now.Year) + "-" + string.Format("{0:00}", DateTime.Now.Month) + "-" + string.Format("{0:00}", DateTime.Now.Day)
				+ "_T_" + string.Format("{0:00}", DateTime.Now.Hour) + "-" + string.Format("{0:00}", DateTime.Now.Minute) + "-" + string.Format("{0:00}", DateTime.Now.Second) + "-" + string.Format("{0:0000}", DateTime.Now.Millisecond)
				+ "_" + FilterName + ".adv";
		}

		public void m_CreateADV(int Width, int Height, int PixelDepth, int RealDynamic, int count)
		{
			// Create recorder  
			recorder = new AdvRecorder();

            // These flags make room for gain, gamma, shutter and offset in each frame's status
            // section. They match the four values assigned to the status entry at the end of this
            // method.
            recorder.StatusSectionConfig.RecordGain = true;
			recorder.StatusSectionConfig.RecordGamma = true;
			recorder.StatusSectionConfig.RecordShutter = true;
			recorder.StatusSectionConfig.RecordCameraOffset = true;
            
            recorder.FileMetaData.RecorderName = RecorderName;
			recorder.FileMetaData.RecorderVersion = RecorderVersion;
			recorder.FileMetaData.RecorderTimerFirmwareVersion = RecorderTimerFirmwareVersion;
			recorder.FileMetaData.CameraModel = CameraModel;
			recorder.FileMetaData.CameraSerialNumber = CameraSerialNumber;
			recorder.FileMetaData.CameraVendorNumber = CameraVendorNumber;
			recorder.FileMetaData.CameraSensorInfo = CameraSensorInfo;
			recorder.FileMetaData.CameraSensorResolution = CameraSensorResolution;
			recorder.FileMetaData.CameraFirmwareVersion = CameraFirmwareVersion;
			recorder.FileMetaData.CameraFirmwareBuildTime = CameraFirmwareBuildTime;
			recorder.FileMetaData.CameraDriverVersion = CameraDriverVersion;
			recorder.FileMetaData.AddUserTag("TELESCOPE-NAME", TelescopeName);
			recorder.FileMetaData.AddUserTag("TELESCOPE-FL", FL);
			recorder.FileMetaData.AddUserTag("TELESCOPE-FD", FD);
			recorder.FileMetaData.AddUserTag("CAMERA-DIGITAL-SAMPLIG", DigitalSampling);
			recorder.FileMetaData.AddUserTag("CAMERA-HDR-RESPONSE", HDR);
			recorder.FileMetaData.AddUserTag("CAMERA-OPTICAL-RESOLUTION", OpticalResolution);

			// image config
			recorder.ImageConfig.SetImageParameters((ushort)Width, (ushort)Height, (byte)PixelDepth, (byte)RealDynamic);

			// Start recording  from metadata
			recorder.StartRecordingNewFile(FileName);
			// Keeps the path actually used for this recording, separate from FileName, which a
			// later m_InitFileName call overwrites.
			filename = FileName;

			// declare status
			status = new AdvStatusEntry();

			ImageData = AdvImageData.PixelDepth16Bit;
			// Only a depth of exactly 8 selects 8-bit frames; any other depth, such as 12, is
			// stored as 16-bit.
			if (PixelDepth == 8) ImageData = AdvImageData.PixelDepth8Bit;
			else ImageData = AdvImageData.PixelDepth16Bit;

			// The current float values are copied here, so changing Gain or the other settings
			// after m_CreateADV does not affect the frames written later.
			status.Gain = Gain;
			status.Gamma = Gamma;
			status.Shutter = Exposure;
			status.CameraOffset = Black;

		}

		/// <summary>
		/// Requires m_CreateADV to have run first, since recorder and ImageData are set there.
		/// Buffer must match the 8- or 16-bit layout chosen in that call.
		/// </summary>
		public void m_AddFrame(byte[] Buffer, DateTime TimeStamp)
		{
			recorder.AddVideoFrame(Buffer, false, ImageData, AdvTimeStamp.FromDateTime(TimeStamp), 1, status);
		}

		public void m_CloseFile()
		{
			recorder.StopRecording();
		}
	}
}
