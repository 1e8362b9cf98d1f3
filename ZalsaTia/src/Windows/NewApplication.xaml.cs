/*
 * Collects a new application's display name, target executable, optional icon, description,
 * arguments and working directory, then adds that application to an already-open package being
 * repackaged. On Add, the Validate_ methods copy text-box values into private fields. ProcessIcon,
 * ProcessPsfComponents, ProcessAppXManifest and, with a PSF, ProcessJson then run in that order,
 * each reading fields the earlier steps set: first the logo ingredients, then _ManifestExePath.
 * Paths inside the package are kept relative to the package temp folder and are made absolute only
 * when files are read. Icons come from .ico files, exe/dll resources, PNGs or registry lookups,
 * and are written as scaled PNG assets registered as package ingredients.
 */
using Microsoft.Win32;
using PsfJson;
using RepackageMsix;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.PeInfo;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZalsaTia.UserControls;
using Vestris.ResourceLib;
using System.Windows.Input;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Resource = Vestris.ResourceLib.Resource;

namespace ZalsaTia.Windows
{
	/// <summary>
	/// Interaction logic for NewApplication.xaml
	/// </summary>
	public partial class NewApplication : Window
	{
		/// <summary>
		/// Set from the Add sequence; it becomes true only when every step succeeded, just before
		/// the window closes.
		/// </summary>
		public bool bSuccess = false;
		/// <summary>
		/// The package being edited. It supplies the temp folder holding the extracted package
		/// files, the ingredient list, the manifest model and the PSF JSON.
		/// </summary>
		private RepackageMsix.RepackageMsix _Current_RepackageMsix = null;

		/// <summary>
		/// True when the package has a PSF JSON. This allows executables outside the package and
		/// enables the arguments, working-directory and instance options.
		/// </summary>
		private bool _PsfInUse;
		/// <summary>
		/// Mirrors the package's debug flag when a PSF is present, and is false otherwise.
		/// </summary>
		private bool _UseDebugPsf;

		/// <summary>
		/// These values are captured by the Validate_ methods on each Add click, and the Process
		/// steps read them instead of the text boxes.
		/// </summary>
		private string _DisplayName = null;
		private string _ExecutablePath = null;
		private string _Description = null;
		private string _Arguments = null;
		private string _IconPath = null;
		private string _Working_Directory = null;

		/// <summary>
		/// Records the location GetIconDirResource resolved icons from; for a registry-resolved
		/// file type it ends up holding the program path.
		/// </summary>
		private string _IconFileSourceLocation=null;

		/// <summary>
		/// Logo ingredients produced by ProcessIcon; ProcessAppXManifest reads their package names
		/// for the visual elements.
		/// </summary>
		private Ingredient _IngPng150x150;
		private Ingredient _IngPng44x44;
		private Ingredient _IngPng310x150;
		private Ingredient _IngPng310x310;
		private Ingredient _IngPng71x71;
		/// <summary>
		/// Executable name written to the manifest: the user's path when there is no PSF, or the
		/// copied launcher's package name when there is one.
		/// </summary>
		string _ManifestExePath;


		/// <summary>
		/// PSF presence is judged only by psfJson being non-null, and the PSF debug choice is
		/// copied from the package at construction time.
		/// </summary>
		public NewApplication(RepackageMsix.RepackageMsix Current_RepackageMsix)
		{
			InitializeComponent();

			_Current_RepackageMsix = Current_RepackageMsix;

			//establish if the package has the notion of a PSF
			if (_Current_RepackageMsix.psfJson != null)
			{
				//psf in use
				_PsfInUse = true;
				_UseDebugPsf = _Current_RepackageMsix.UsedDebug;
			}
			else
			{
				//psf NOT in use
				_PsfInUse = false;
				_UseDebugPsf = false;
			}

			if (_PsfInUse)
			{
				this.Top_Information.Text = "Because the package has the PSF, the target executable you select may be either inside or outside of the package. The folder that will open using the browse button for the executable will be that of the package. But you may also select anythingg from your local system or a network share. If you select a file outside of the package, the file is not added to package and must exist in the same path when users run the application.";
			}
			else
			{
				this.Top_Information.Text = "Because the package does not include the PSF, the target executable you select must be inside of the package. The folder that will open using the browse button for the executable will be that of the package; you must only select from this folder or below.";
				// Arguments, working directory and the instance options feed only the PSF JSON, so
				// they are disabled when the package has none.
				this.Lab_Arguments.IsEnabled = false;
				this.TB_Arguments.IsEnabled = false;
				this.LAB_Working_Directory.IsEnabled = false;
				this.TB_Working_Directory.IsEnabled = false;
				this.LAB_SingleInstance.IsEnabled = false;
				this.CB_SingleInstance.IsEnabled = false;
				this.CB_TerminateChildren.IsEnabled = false;
			}

			this.TB_DisplayName.Focus();
		}

		#region Executable

		/// <summary>
		/// The browse mode depends on the PSF: with one, any file may be chosen; without one, only
		/// files under the package temp folder are accepted.
		/// </summary>
		private void Button_Executable_Click(object sender, RoutedEventArgs e)
		{
			if(_PsfInUse)
			{
				this.PickExecutable_Anywhere();
			}
			else
			{
				this.PickExecutable_InPackage();
			}
		}
		/// <summary>
		/// A pick under the temp folder is stored relative to it. For example, temp folder C:\T and
		/// pick C:\T\VFS\app.exe gives VFS\app.exe, because the +1 drops the separator. Any other
		/// file keeps its full path.
		/// </summary>
		private void PickExecutable_Anywhere()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Select the target exe file from inside or outside the package.";
			openFileDialog.Filter = "EXE Files|*.exe";
			openFileDialog.InitialDirectory = _Current_RepackageMsix.GetTempFolder();
			openFileDialog.Multiselect = false;

			if ((openFileDialog.ShowDialog() == true) && (openFileDialog.FileNames.Length== 1))
			{
				string FullFilename = openFileDialog.FileNames[0];
				if (FullFilename.StartsWith(_Current_RepackageMsix.GetTempFolder()))
				{
					this.TB_Executable.Text = FullFilename.Substring(_Current_RepackageMsix.GetTempFolder().Length + 1);
				}
				else
				{
					this.TB_Executable.Text = FullFilename;
				}
			}
		}

		/// <summary>
		/// Uses the same relative conversion as PickExecutable_Anywhere, but any pick outside the
		/// temp folder is replaced by a marker text.
		/// </summary>
		private void PickExecutable_InPackage()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Select the target exe file from inside the package only.";
			openFileDialog.Filter = "EXE Files|*.exe";
			openFileDialog.InitialDirectory = _Current_RepackageMsix.GetTempFolder();
			openFileDialog.Multiselect = false;

			if ((openFileDialog.ShowDialog() == true) && (openFileDialog.FileNames.Length == 1))
			{
				string FullFilename = openFileDialog.FileNames[0];
				if (FullFilename.StartsWith(_Current_RepackageMsix.GetTempFolder()))
				{
					this.TB_Executable.Text = FullFilename.Substring(_Current_RepackageMsix.GetTempFolder().Length + 1);
				}
				else
				{
					// Validate_Executable rejects any text starting with "***", so this marker
					// blocks the Add.
					this.TB_Executable.Text = "*** Invalid Selection ***";
				}
			}
		}

		#endregion

		/// <summary>
		/// The icon picker follows the same rule: files under the temp folder become relative
		/// paths, and others keep their full path.
		/// </summary>
		private void Button_Icon_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Select the icon or png file for the shortcut.";
			openFileDialog.Filter = "ICO/PNG Files|*.ico;*.png|All Files|*.*";
			openFileDialog.InitialDirectory = _Current_RepackageMsix.GetTempFolder();
			openFileDialog.Multiselect = false;

			if ((openFileDialog.ShowDialog() == true) && (openFileDialog.FileNames.Length == 1))
			{
				string FullFilename = openFileDialog.FileNames[0];
				if (FullFilename.StartsWith(_Current_RepackageMsix.GetTempFolder()))
				{
					this.TB_Icon.Text = FullFilename.Substring(_Current_RepackageMsix.GetTempFolder().Length + 1);
				}
				else
				{
					this.TB_Icon.Text = FullFilename;
				}
			}
		}


		/// <summary>
		/// The button is disabled while the sequence runs. All six validators run with no
		/// short-circuit, so every bad field turns red in one pass. Each later step runs only while
		/// the earlier ones succeeded. Reaching the end means validation or a step failed, or the
		/// window has just closed, so the error label is shown and the button is re-enabled.
		/// </summary>
		private void Button_Add_Click(object sender, RoutedEventArgs e)
		{
			((Button)sender).IsEnabled = false;

			// Each validator both checks its box and copies the value into the matching private
			// field, so these calls must come before any Process step.
			bool ST_DisplayName = Validate_DisplayName();
			bool ST_Executable = Validate_Executable();
			bool ST_Description = Validate_Description();
			bool ST_Arguments = Validate_Arguments();
			bool ST_Icon = Validate_Icon();
			bool ST_Working_Directory = Validate_Working_Directory();

			if (ST_DisplayName && ST_Executable && ST_Description && ST_Arguments && ST_Icon && ST_Working_Directory)
			{
				bool Success;

				// The icon step must run first because ProcessAppXManifest reads the logo
				// ingredients it creates.
				Success = ProcessIcon();                   //Step (1) from AddApp_File sequence  - ConvertIcoToPngPrivate();
				if (Success)
				{
					// This step sets _ManifestExePath, which both ProcessAppXManifest and
					// ProcessJson use.
					Success = ProcessPsfComponents();    //Step(2-6) AddApp_File sequence - Step(2) PsfLauncher.exe  -  CreatePsfLauncher();
				}
				if (Success)
				{
					Success = ProcessAppXManifest();         //Step (7) from AddApp_File sequence  -    AppXManifestProcessor.AddApplicationFileToAppXManifest_File();
				}
				if (Success)
				{
					if (this._PsfInUse)
					{
						// ProcessJson also returns true without a PSF, so this guard only skips a
						// call that would do nothing.
						Success = ProcessJson();                 //Step (8) from step AddApp_File sequence - Step (7) Launch JSON  -  JsonProcessor.AddApplicationFileToConfigJSON_File();
					}
				}

				bSuccess = Success;
				if (bSuccess)
				{
					this.Close();
				}
			}

			this.LAB_ErrorMessage.Visibility = Visibility.Visible;
			((Button)sender).IsEnabled = true;
		}

		#region Add Button process components

		/// <summary>
		/// The source is the icon path if one was given, else the executable path. A relative path
		/// is joined to the temp folder: it must be longer than two characters, have no ':' second
		/// and not start with \\. For example, VFS\a.exe becomes temp\VFS\a.exe, while C:\x.ico and
		/// \\srv\x.ico are kept. Exe, dll and ico sources, including "file.exe,2" forms, go through
		/// GetIconDirResource; PNGs are loaded directly. Other extensions produce no images and
		/// still return true. Any exception falls back to the package logo.
		/// </summary>
		private bool ProcessIcon()
		{
			try
			{
				//Do the icon first

				string Fullpath = null;

				if (_IconPath == null)
				{
					// Fullpath starts as null, and concatenating null yields just the remaining
					// text.
					if (_ExecutablePath != null && _ExecutablePath.Length > 2 && _ExecutablePath[1] != ':' && !_ExecutablePath.StartsWith(@"\\"))
					{
						Fullpath = Fullpath + _Current_RepackageMsix.GetTempFolder() + "\\" + _ExecutablePath;
					}
					else
					{
						Fullpath = _ExecutablePath;
					}
				}
				else
				{
					string IconPath = _IconPath;

					if (IconPath.Length > 2 && IconPath[1] != ':' && !IconPath.StartsWith(@"\\"))
					{
						Fullpath = Fullpath + _Current_RepackageMsix.GetTempFolder() + "\\" + IconPath;
					}
					else
					{
						Fullpath = IconPath;
					}
				}
				// The Contains checks catch resource-index forms such as "app.exe,2", which
				// EndsWith alone would miss.
				if (Fullpath.EndsWith(".exe", true, CultureInfo.InvariantCulture) || Fullpath.ToLower().Contains(".exe,") ||
					Fullpath.EndsWith(".dll", true, CultureInfo.InvariantCulture) || Fullpath.ToLower().Contains(".dll,") ||
					Fullpath.EndsWith(".ico", true, CultureInfo.InvariantCulture))
				{
					IconDirectoryResource idr = GetIconDirResource(Fullpath);

					if (idr != null)
					{
						// The widest entry is chosen. On a width tie, a later entry replaces the
						// current pick only if it is not 1-, 4- or 8-bit indexed. For example,
						// entries 32px 8bpp, 48px 8bpp and 48px 32bpp select index 2. If every
						// widest entry is indexed, the first one is kept.
						int indexFullColor = -1;
						int index = 0;
						double bestwidth = 0;
						foreach (IconResource Icon in idr.Icons)
						{
							if (Icon.Width > bestwidth)
							{
								indexFullColor = index;
								bestwidth = Icon.Width;
							}
							else if (Icon.Width == bestwidth)
							{
								if ((Icon.PixelFormat != System.Drawing.Imaging.PixelFormat.Format4bppIndexed) &&
									(Icon.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed) &&
									(Icon.PixelFormat != System.Drawing.Imaging.PixelFormat.Format1bppIndexed))
								{
									indexFullColor = index;
								}
							}
							index++;
						}

						if (indexFullColor >= 0)
						{
							// The device-independent bitmap is kept so its image and mask sizes
							// can be compared below.
							DeviceIndependentBitmap dib = ((IconImageResource)idr.Icons[indexFullColor]).Image;

							Bitmap imageByContent = (Bitmap)((IconImageResource)idr.Icons[indexFullColor]).Image.Image;

							try
							{ 
							// Only for a non-indexed image whose raw-format GUID equals this fixed
							// value, and whose mask has the image's width but less height, is the
							// picture cropped. The crop starts at y = mask height and is image
							// height minus mask height tall. For example, a 48x96 image with a
							// 48x48 mask yields the 48x48 region at y=48.
							if (imageByContent.RawFormat.Guid.ToString().ToLower().Equals("b96b3caa-0728-11d3-9d7b-0000f81ef32e") &&
								(imageByContent.PixelFormat != System.Drawing.Imaging.PixelFormat.Format4bppIndexed) &&
								(imageByContent.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed) &&
								(imageByContent.PixelFormat != System.Drawing.Imaging.PixelFormat.Format1bppIndexed))
							{
								if (dib.Mask.Width != dib.Image.Width || dib.Mask.Height != dib.Image.Height)
								{
										if (dib.Mask.Width == dib.Image.Width && dib.Mask.Height < dib.Image.Height)
										{
											imageByContent = UCApplications.ResizeImageMemoryBMP((System.Drawing.Bitmap)((IconImageResource)idr.Icons[indexFullColor]).Image.Image,
																									0, dib.Mask.Height,
																									dib.Image.Width, dib.Image.Height - dib.Mask.Height,
																									dib.Image.Width, dib.Image.Height - dib.Mask.Height);
										}
								}
								}
							}
							catch
							{

							}


							// Each of the five logo sizes is rendered at 400%, so 44x44 is saved
							// as a 176x176 PNG.
							_IngPng150x150 = SaveMemoryBmpToPngs(imageByContent, _DisplayName, 150, 150);
							_IngPng44x44 = SaveMemoryBmpToPngs(imageByContent, _DisplayName, 44, 44);
							_IngPng310x150 = SaveMemoryBmpToPngs(imageByContent, _DisplayName, 310, 150);
							_IngPng310x310 = SaveMemoryBmpToPngs(imageByContent, _DisplayName, 310, 310);
							_IngPng71x71 = SaveMemoryBmpToPngs(imageByContent, _DisplayName, 71, 71);

							// Disposed only after all five sizes have been produced from it.
							imageByContent.Dispose();
						}
						else
						{
							// Returning false here stops the Add sequence: the icon directory
							// loaded but yielded no selectable entry.
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				else if (Fullpath.EndsWith(".png", true, CultureInfo.InvariantCulture))
				{
					// The PNG source is scaled to the same five logo sizes as resource icons,
					// through SavePngToPngs.
					Image img = System.Drawing.Image.FromFile(Fullpath);
					Bitmap img2 = new System.Drawing.Bitmap(img);

					_IngPng150x150 = SavePngToPngs(img, _DisplayName, 150, 150);
					_IngPng44x44 = SavePngToPngs(img, _DisplayName, 44, 44);
					_IngPng310x150 = SavePngToPngs(img, _DisplayName, 310, 150);
					_IngPng310x310 = SavePngToPngs(img, _DisplayName, 310, 310);
					_IngPng71x71 = SavePngToPngs(img, _DisplayName, 71, 71);

					img2.Dispose();
				}
			}
			catch (Exception)
			{
				// The fallback reads the manifest's Properties Logo relative to the temp folder.
				// An exception here is not caught inside ProcessIcon and leaves it to
				// Button_Add_Click.
				Image img=Image.FromFile(_Current_RepackageMsix.GetTempFolder() + "\\" + _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo);
				Bitmap img2 = new System.Drawing.Bitmap(img);

				_IngPng150x150 = SavePngToPngs(img, _DisplayName, 150, 150);
				_IngPng44x44 = SavePngToPngs(img, _DisplayName, 44, 44);
				_IngPng310x150 = SavePngToPngs(img, _DisplayName, 310, 150);
				_IngPng310x310 = SavePngToPngs(img, _DisplayName, 310, 310);
				_IngPng71x71 = SavePngToPngs(img, _DisplayName, 71, 71);

				img2.Dispose();
			}

			return true;
		}

		/// <summary>
		/// Without a PSF, the manifest points straight at the user's executable. With a PSF, the
		/// target's bitness picks the 32-bit launcher for x86, or the 64-bit launcher for x64 or
		/// AnyCPU. That launcher is copied into the temp folder under an unused package name and
		/// added as an ingredient, and the manifest then points at it while the JSON keeps the real
		/// target. Any other bitness returns false.
		/// </summary>
		private bool ProcessPsfComponents()
		{
			if (!_PsfInUse)
			{
				_ManifestExePath = _ExecutablePath;
				return true;
			}

			_ManifestExePath = _ExecutablePath;

			string SourcePeFile = _ExecutablePath;
			// A path is taken as absolute when its second character is ':' or '\', so
			// "\\srv\a.exe" is also left as is; anything else is joined to the temp folder.
			if (SourcePeFile[1] != ':' && SourcePeFile[1] != '\\')
			{
				SourcePeFile = _Current_RepackageMsix.GetTempFolder() + "\\" + SourcePeFile;
			}

			AnalyzedPeInfo anapeinfo = new AnalyzedPeInfo(SourcePeFile);
			if (anapeinfo != null)
			{
				if (anapeinfo.bitwin.exebittype == ExeBitType.x86)
				{
					//Find PsfLauncher32
					string SourceString = FormPsfSourceFilename(AppDomain.CurrentDomain.BaseDirectory, false, "PsfLauncher32.exe");

					//Rename it to the nice name
					string TargetString = _DisplayName + "_PsfLauncher_1.exe";
					// The first candidate is DisplayName_PsfLauncher_1.exe. While an ingredient
					// already has that package name, the counter rises and the candidate is
					// rebuilt from the target's file name, e.g. app.exe_PsfLauncher_2.exe.
					int Iter = 1;
					while (_Current_RepackageMsix.ingredients.FindIngredientByPackageName(TargetString) != null)
					{
						Iter++;
						TargetString = SourcePeFile.Substring(SourcePeFile.LastIndexOf('\\') + 1) + "_PsfLauncher_" + Iter.ToString() + ".exe";
					}

					// File.Copy without overwrite throws if a file already exists at the
					// destination; the loop above checks only the ingredient list.
					File.Copy(SourceString, _Current_RepackageMsix.GetTempFolder() + "\\" + TargetString);
					Ingredient ingpeLauncher = new Ingredient(_Current_RepackageMsix.GetTempFolder() + "\\" + TargetString, TargetString);
					_Current_RepackageMsix.ingredients.AddToList(ingpeLauncher);

					//use the new name in manifest/json
					_ManifestExePath = TargetString;

					return true;
				}
				else if (anapeinfo.bitwin.exebittype == ExeBitType.x64 || anapeinfo.bitwin.exebittype == ExeBitType.AnyCPU)
				{
					//Find PsfLauncher64
					string SourceString = FormPsfSourceFilename(AppDomain.CurrentDomain.BaseDirectory, false, "PsfLauncher64.exe");

					//Rename it to the nice name
					string TargetString = SourcePeFile.Substring(SourcePeFile.LastIndexOf('\\') + 1) + "_PsfLauncher_1.exe";
					// In this branch the first candidate is built from the target's file name, and
					// later candidates from the display name.
					int Iter = 1;
					while (_Current_RepackageMsix.ingredients.FindIngredientByPackageName(TargetString) != null)
					{
						Iter++;
						TargetString = _DisplayName + "_PsfLauncher_" + Iter.ToString() + ".exe";
					}

					File.Copy(SourceString, _Current_RepackageMsix.GetTempFolder() + "\\" + TargetString);
					Ingredient ingpeLauncher = new Ingredient(_Current_RepackageMsix.GetTempFolder() + "\\" + TargetString, TargetString);
					_Current_RepackageMsix.ingredients.AddToList(ingpeLauncher);

					//use the new name in manifest/json
					_ManifestExePath = TargetString;

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// For example, base "C:\App", UseDebug false and "PsfLauncher64.exe" give
		/// C:\App\psf\PsfLauncher64.exe, while UseDebug true gives C:\App\psfd\PsfLauncher64.exe. A
		/// separator is appended only when the base lacks one.
		/// </summary>
		private string FormPsfSourceFilename(string baseFolder, bool UseDebug, string Filename)
		{
			string SourceStringRoot = baseFolder;
			if (!baseFolder.EndsWith(@"\"))
			{
				SourceStringRoot = SourceStringRoot + @"\";
			}

			SourceStringRoot = SourceStringRoot + "psf";
			if (UseDebug)
			{
				SourceStringRoot += "d";
			}
			SourceStringRoot = SourceStringRoot + @"\" + Filename;

			return SourceStringRoot;
		}

		/// <summary>
		/// Builds a full-trust Application entry whose Executable is _ManifestExePath. Its Id comes
		/// from the identity name and display name through the same two helpers ProcessJson uses.
		/// Its visual-element logos come from the ingredients' package names. Only the in-memory
		/// manifest model is changed.
		/// </summary>
		private bool ProcessAppXManifest()
		{
			//Add the Applcation line
			if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
			{
				//Applications is null, add a dummy item
				_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new RepackageMsix.IPackage.Foundation.Applications(null, _Current_RepackageMsix.GetTempFolder());
			}

			// An empty Applications container is created first when none exists, so
			// ApplicationsList below can be read and added to.
			RepackageMsix.IPackage.Foundation.Application newapp = new RepackageMsix.IPackage.Foundation.Application(null, _Current_RepackageMsix.GetTempFolder());

			//Add the comment
			newapp.XmlCommentList.Add(StaticClass.FormatComment("Application added manually by ZalsaTia."));

			newapp.Executable = _ManifestExePath;

			string IdValue = StaticClass.CreateJsonIdableFilename(_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Name, _DisplayName);
			newapp.Id = PsfJson.PsfJson.ConvertNameToJsonID(IdValue);

			newapp.EntryPoint = "Windows.FullTrustApplication";

			//Add the Uap3 element manually here
			newapp.Uap3_VisualElementsChoice = new RepackageMsix.IPackage.Uap3.VisualElementsChoice(null);
			newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice = new RepackageMsix.IPackage.Uap.VisualElementsChoice(null);

			newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName = _DisplayName;
			newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Description = _Description;
			newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor = "transparent";
			newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo = _IngPng44x44.PackageName;
			newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo = _IngPng150x150.PackageName;
			newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile = new RepackageMsix.IPackage.Uap.DefaultTile(null);
			newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo = _IngPng71x71.PackageName;
			// The 310x310 and wide logos are optional here, while the 44, 150 and 71 logos are
			// read unconditionally.
			if (_IngPng310x310 != null)
			{
				newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo = _IngPng310x310.PackageName;
			}
			if (_IngPng310x150 != null)
			{
				newapp.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Wide310x150Logo = _IngPng310x150.PackageName;
			}

			//Add VisualGroup if there is one in any of the other sections
			if (_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Count > 0)
			{
				// The VisualGroup is copied from the first existing application that qualifies;
				// break stops at that first match.
				foreach (RepackageMsix.IPackage.Foundation.Application app in _Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
				{
					if ((app.Uap3_VisualElementImageSource != null) && (app.Uap3_VisualElementsChoice.VisualGroup != null))
					{
						newapp.Uap3_VisualElementsChoice.VisualGroup = app.Uap3_VisualElementsChoice.VisualGroup;
						break;
					}
				}
			}
			_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Add(newapp);

			return true;
		}

		/// <summary>
		/// Builds a launcher JSON entry keyed by _ManifestExePath, the launcher name the manifest
		/// runs, with executable set to the user's real target path. Arguments stay null when the
		/// box was empty, and a null working directory is written as "". The entry is added to the
		/// package's PsfJson. The analysis config is then pointed at that same PsfJson object, and
		/// is created if it is absent.
		/// </summary>
		private bool ProcessJson()
		{
			if (_PsfInUse == false)
			{
				return true;
			}

			if (_Current_RepackageMsix.psfJson != null)
			{
				//Now add the json launcher segment
				JConfig_Application NewJConfig = new JConfig_Application(_ManifestExePath);
				NewJConfig.executable = _ExecutablePath;
				NewJConfig.arguments = _Arguments;

				if (_Working_Directory != null)
				{
					NewJConfig.workingdirectory = _Working_Directory;
				}
				else
				{
					NewJConfig.workingdirectory = "";
				}

				string IdValue = StaticClass.CreateJsonIdableFilename(_Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Name, _DisplayName);
				// The JSON id is built from IdValue alone, so it is the same string as the
				// manifest Id.
				NewJConfig.id = PsfJson.PsfJson.ConvertNameToJsonID(IdValue);
				// IsChecked is a nullable bool, and it is assigned as is.
				NewJConfig.preventMultipleInstances = CB_SingleInstance.IsChecked;
				NewJConfig.terminateChildren = CB_TerminateChildren.IsChecked;

				_Current_RepackageMsix.psfJson.AddApplication(NewJConfig);
				// The analysis config is made to reference the same PsfJson instance rather than a
				// separate one.
				if (_Current_RepackageMsix.analysis._ConfigJson != null)
				{
					_Current_RepackageMsix.analysis._ConfigJson.Psfjson = _Current_RepackageMsix.psfJson;
				}
				else
				{
					_Current_RepackageMsix.analysis._ConfigJson = new RepackageMsix.Interfaces.IConfigJson(_Current_RepackageMsix.psfJson);
				}
			}

			return true;
		}
		#endregion

		/// <summary>
		/// Resolves an icon directory by the form of the location: a plain .ico file; a plain .exe
		/// with a resource scan as fallback; "file,index" forms where the index's absolute value
		/// names a resource id; or any other string, whose extension is looked up in the registry
		/// before recursing on the result. Failures mostly show a message box and leave the result
		/// null.
		/// </summary>
		private Vestris.ResourceLib.IconDirectoryResource GetIconDirResource(string IconLocation)
		{
			IconDirectoryResource icondirresource = null; ;

			try
			{ 
				if (IconLocation != null && IconLocation.Length > 0)
				{
					if (IconLocation.ToLower().EndsWith(".ico"))
					{
						_IconFileSourceLocation = IconLocation;
						try
						{
							IconFile i = new Vestris.ResourceLib.IconFile(IconLocation);
							if (i != null)
							{
								icondirresource = new Vestris.ResourceLib.IconDirectoryResource(i);
							}
						}
						catch (Exception e)
						{
							System.Windows.MessageBox.Show(e.Message, "ICON processing error, ico case");
						}
					}
					else if (IconLocation.ToLower().EndsWith(".exe"))
					{
						_IconFileSourceLocation = IconLocation;

						icondirresource = new Vestris.ResourceLib.IconDirectoryResource();

						try
						{
							// If LoadFrom fails, the file's resources are enumerated and the first
							// entry of the first RT_GROUP_ICON list is used.
							icondirresource.LoadFrom(IconLocation);
						}
						catch (Exception ex)
						{
							icondirresource = null;
							try
							{
								using (Vestris.ResourceLib.ResourceInfo ri = new Vestris.ResourceLib.ResourceInfo())
								{
									ri.Load(IconLocation);

									foreach (KeyValuePair<ResourceId, List<Resource>> kvp in ri.Resources)
									{
										try
										{
											if (kvp.Key.ResourceType == Kernel32.ResourceTypes.RT_GROUP_ICON)
											{
												// The 'as' cast yields null when the entry is not an
												// icon directory, leaving the result null.
												icondirresource = kvp.Value[0] as IconDirectoryResource;
												break;
											}
										}
										catch (Exception)
										{ }
									}
								}
							}
							catch (Exception)
							{
								System.Windows.MessageBox.Show(ex.Message, "ICON processing error, exe case");
							}
						}
					}
					else if (IconLocation.ToLower().Contains("ico,") || IconLocation.ToLower().Contains("exe,") || IconLocation.ToLower().Contains("dll,") ||
							 IconLocation.ToLower().Contains("ico\",") || IconLocation.ToLower().Contains("exe\",") || IconLocation.ToLower().Contains("dll\","))
					{
						// For example, "\"C:\P\a.dll\",-101" splits into results[0] "C:\P\a.dll"
						// after DeQuote and results[1] "-101".
						string[] results = IconLocation.Split(new char[] { ',' });
						results[0] = DeQuote(results[0]);
						_IconFileSourceLocation = IconLocation;

						if (results[0].ToLower().EndsWith(".ico"))
						{
							IconFile i;
							try
							{
								i = new Vestris.ResourceLib.IconFile(results[0]);
								if (i != null)
								{
									icondirresource = new Vestris.ResourceLib.IconDirectoryResource(i);
								}
							}
							catch (Exception e)
							{
								System.Windows.MessageBox.Show(e.Message, "ICON processing error, 'ico,' case");
							}
						}
						else
						{
							int resourceNumber = 0;
							try
							{
								// A missing or non-numeric index falls back to 0, and a negative
								// one is made positive, so -101 becomes resource id 101.
								resourceNumber = Convert.ToInt32(results[1]);
							}
							catch
							{
								resourceNumber = 0;
							}
							if (resourceNumber < 0)
							{
								resourceNumber = resourceNumber * -1;
							}

							try
							{
								IconDirectoryResource idr = new IconDirectoryResource();
								// The resource id is set before LoadFrom so that the matching icon
								// group is the one loaded.
								idr.Name = new ResourceId((uint)resourceNumber);

								idr.LoadFrom(results[0]);
								if (idr != null)
								{
									icondirresource = idr;
								}
							}
							catch (Exception)
							{
							}

							if (icondirresource == null)
							{
								// Locations under windows\installer get one more attempt that
								// reads the file part as an icon file.
								if (IconLocation.ToLower().Contains("windows\\installer"))
								{
									try
									{
										_IconFileSourceLocation = IconLocation;
										IconFile i = new IconFile(results[0]);
										if (i != null)
										{
											icondirresource = new Vestris.ResourceLib.IconDirectoryResource(i);
										}
									}
									catch (Exception)
									{
									}
								}
							}

							// Every resource is scanned for an id equal to resourceNumber. This
							// loop has no break, so the last match wins; if none matches, the
							// first RT_GROUP_ICON entry is used.
							if (icondirresource == null)
							{
								try
								{
									using (Vestris.ResourceLib.ResourceInfo ri = new Vestris.ResourceLib.ResourceInfo())
									{
										ri.Load(results[0]);

										foreach (KeyValuePair<ResourceId, List<Resource>> kvp in ri.Resources)
										{
											try
											{
												if (kvp.Key != null)
												{
													if (((IntPtr)kvp.Key.Id).ToInt64() == resourceNumber)
													{
														icondirresource = kvp.Value[0] as IconDirectoryResource;
													}
												}
											}
											catch (Exception)
											{ }
										}

										if (icondirresource == null)
										{
											foreach (KeyValuePair<ResourceId, List<Resource>> kvp in ri.Resources)
											{
												try
												{
													if (kvp.Key.ResourceType == Kernel32.ResourceTypes.RT_GROUP_ICON)
													{
														int hitindex = 0;
														icondirresource = kvp.Value[hitindex] as IconDirectoryResource;
														break;
													}
												}
												catch
												{ }
											}
										}
									}
								}
								catch (Exception ex)
								{
									// When enumerating resources throws, a plain LoadFrom on the
									// file part is tried before reporting the error.
									icondirresource = new Vestris.ResourceLib.IconDirectoryResource();
									try
									{
										icondirresource.LoadFrom(results[0]);
									}
									catch (Exception)
									{
										System.Windows.MessageBox.Show(ex.Message, "ICON processing error, comma case2");
									}
								}
							}
						}
					}
					else
					{
						// Other strings are treated as a document: its extension's registered
						// DefaultIcon or program is looked up, and this method recurses on that
						// result. For example, "report.xyz" is looked up by ".xyz".
						string[] results = IconLocation.Split(new char[] { ',' });
						results[0] = DeQuote(results[0]);
						string programalias = GetProgramForFileType(results[0]);
						if (programalias != null && programalias.Length > 0)
						{
							icondirresource = GetIconDirResource(programalias);

							this._IconFileSourceLocation = programalias;
						}
					}
				}
				else
				{
					try
					{
						icondirresource.LoadFrom(IconLocation);
					}
					catch                                                 //Ugly, Ugly, Ugly, but it is what seems to work to pull icons from files like bgiinfo
					{
						icondirresource = null;
						try
						{
							using (Vestris.ResourceLib.ResourceInfo ri = new Vestris.ResourceLib.ResourceInfo())
							{
								ri.Load(IconLocation);

								foreach (KeyValuePair<ResourceId, List<Resource>> kvp in ri.Resources)
								{
									try
									{
										if (kvp.Key.ResourceType == Kernel32.ResourceTypes.RT_GROUP_ICON)
										{
											icondirresource = kvp.Value[0] as IconDirectoryResource;
											break;
										}
									}
									catch (Exception)
									{ }
								}
							}
						}
						catch (Exception e)
						{
							System.Windows.MessageBox.Show(e.Message, "ICON processing error, default case");
							icondirresource = null;
						}
					}
				}
			}
			catch (Exception e)
			{
				System.Windows.MessageBox.Show(e.Message, "ICON processing error, overview case");
			}

			return icondirresource;
		}

		/// <summary>
		/// Removes every double and single quote anywhere in the string, so "\"C:\a.exe\"" becomes
		/// C:\a.exe.
		/// </summary>
		private string DeQuote(string path)
		{
			return path.Replace("\"", "").Replace("'", "");
		}

		/// <summary>
		/// The extension is taken from the last dot, so "a.b.txt" gives ".txt", and it is looked up
		/// in the 64-bit view of the classes root. If the extension key's default value is a ProgID
		/// ending in .exe, Applications\&lt;ProgID&gt; is searched; another ProgID is searched
		/// under its own key; with no default value, the extension key itself is used. Registry
		/// exceptions are swallowed, and null is returned.
		/// </summary>
		private string GetProgramForFileType(string filename)
		{
			if (filename != null && filename.Length > 0 && filename.Contains('.'))
			{
				try
				{
					string filetypeid = filename.Substring(filename.LastIndexOf('.'));
					Microsoft.Win32.RegistryKey root = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.ClassesRoot, Microsoft.Win32.RegistryView.Registry64);
					Microsoft.Win32.RegistryKey pathkey = root.OpenSubKey(filetypeid);
					if (pathkey != null)
					{
						string progid = pathkey.GetValue("") as string;

						if (progid != null && progid.Length > 0)
						{
							if (progid.EndsWith(".exe"))
							{
								Microsoft.Win32.RegistryKey appskey = root.OpenSubKey("Applications");
								if (appskey == null)
								{
									return null;
								}
								Microsoft.Win32.RegistryKey appfallbackkey = appskey.OpenSubKey(progid);
								if (appfallbackkey == null)
								{
									return null;
								}
								return GetProgramFromFirstShellApp(appfallbackkey);
							}
							else
							{
								Microsoft.Win32.RegistryKey progidkey = root.OpenSubKey(progid);
								if (progidkey == null)
								{
									return null;
								}
								return GetProgramFromFirstShellApp(progidkey);
							}
						}
						else
						{
							return GetProgramFromFirstShellApp(pathkey);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return null;
		}

		/// <summary>
		/// A non-empty DefaultIcon default value is returned verbatim, possibly in "file,index"
		/// form, which GetIconDirResource's comma branch handles. Otherwise the command of the Open
		/// verb, or of the first verb when Open is absent, supplies the program. A quoted command
		/// returns the text inside its first pair of quotes, e.g. "\"C:\P\app.exe\" \"%1\"" gives
		/// C:\P\app.exe.
		/// </summary>
		private string GetProgramFromFirstShellApp(Microsoft.Win32.RegistryKey rKey)
		{
			if (rKey != null)
			{
				Microsoft.Win32.RegistryKey icondefaultkey = rKey.OpenSubKey("DefaultIcon");
				if (icondefaultkey != null)
				{
					string Test = icondefaultkey.GetValue("") as string;
					if (Test != null && Test.Length > 0)
					{
						return Test;
					}
				}


				Microsoft.Win32.RegistryKey shellkey = rKey.OpenSubKey("Shell");
				if (shellkey != null)
				{
					Microsoft.Win32.RegistryKey appkey = shellkey.OpenSubKey("Open");
					if (appkey == null && shellkey.SubKeyCount > 0)
					{
						string[] keys = shellkey.GetSubKeyNames();
						appkey = shellkey.OpenSubKey(keys[0]);
					}

					if (appkey != null)
					{
						Microsoft.Win32.RegistryKey pathkey = appkey.OpenSubKey("command");
						if (pathkey != null)
						{
							string ShellFullPathApp = pathkey.GetValue("") as string;
							if (ShellFullPathApp != null && ShellFullPathApp.Length > 0)
							{
								if (ShellFullPathApp[0] == '\"')
								{
									int closingQuote = ShellFullPathApp.IndexOf('\"', 1);
									if (closingQuote > 0)
									{
										return ShellFullPathApp.Substring(1, closingQuote - 1);
									}
								}
								else
								{
									// An unquoted command whose first space-separated token ends
									// in .exe returns that token, e.g. "C:\app.exe %1" gives
									// C:\app.exe. Otherwise the whole command string is returned.
									string[] results = ShellFullPathApp.Split(new char[] { ' ' });
									if (results[0].ToLower().EndsWith(".exe"))
									{
										return results[0];
									}
									else
									{
										return ShellFullPathApp;
									}
								}
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Always renders at a fixed 400% scale.
		/// </summary>
		private Ingredient SavePngToPngs(System.Drawing.Image image, string basename, int width, int height)
		{
			return SavePngToPng(image, basename, 400, width, height);
		}

		/// <summary>
		/// Integer math sets the saved size, so 310x150 at scale 400 becomes 1240x600. A display
		/// name "My App" gives package name Assets\MY APP-Wide310x150Logo.png, and equal sides use
		/// the Square prefix instead. The file is written under the temp folder, and each call adds
		/// a new ingredient.
		/// </summary>
		private Ingredient SavePngToPng(System.Drawing.Image image, string basename, int scale, int width, int height)
		{
			string shapeformat;
			if (width == height)
			{
				shapeformat = "Square";
			}
			else
			{
				shapeformat = "Wide";
			}

			Bitmap b = StaticClass.ResizeImage(image, (width * scale / 100), (height * scale / 100));

			string SquareorWide = basename.ToUpper() + "-" + shapeformat + width.ToString() + "x" + height.ToString() + "Logo.png";
			string resourcename = "Assets\\" + SquareorWide;
			string thefilename = this._Current_RepackageMsix.GetTempFolder() + "\\" + resourcename;

			b.Save(thefilename, ImageFormat.Png);

			b.Dispose();

			Ingredient ing = new Ingredient(thefilename, resourcename);
			_Current_RepackageMsix.ingredients.AddToList(ing);

			return ing;
		}
		private Ingredient SaveMemoryBmpToPngs(System.Drawing.Bitmap bitmap, string basename, int width, int height)
		{
			return SaveMemoryBmpToPng(bitmap, basename, 400, width, height);
		}

		/// <summary>
		/// Uses the same naming and scaling as SavePngToPng, but resizes through UCApplications
		/// using the whole bitmap as the source rectangle.
		/// </summary>
		private Ingredient SaveMemoryBmpToPng(System.Drawing.Bitmap bitmap, string basename, int scale, int width, int height)
		{
			string shapeformat;
			if (width == height)
			{
				shapeformat = "Square";
			}
			else
			{
				shapeformat = "Wide";
			}

			Bitmap b = UCApplications.ResizeImageMemoryBMP(bitmap, 0, 0, bitmap.Width, bitmap.Height, width * scale / 100, height * scale / 100);

			string SquareorWide = basename.ToUpper() + "-" + shapeformat + width.ToString() + "x" + height.ToString() + "Logo.png";
			string resourcename = "Assets\\" + SquareorWide;
			string thefilename = this._Current_RepackageMsix.GetTempFolder() + "\\" + resourcename;

			b.Save(thefilename, ImageFormat.Png);

			b.Dispose();

			Ingredient ing = new Ingredient(thefilename, resourcename);
			_Current_RepackageMsix.ingredients.AddToList(ing);

			return ing;
		}

		private void SaveToPngTargetSizes(System.Drawing.Bitmap bitmap, string basename, int width, int height)
		{
		}

		/// <summary>
		/// Writes one targetsize-by-targetsize image under two names that share a base, such as
		/// APP-Square44x44Logo.targetsize-24.png, plus the "_altform-unplated" variant. Width and
		/// height only shape the names. Both files are added as ingredients.
		/// </summary>
		private void SaveToPngTargetSizes(System.Drawing.Bitmap bitmap, string basename, int width, int height, int targetsize)
		{
			string shapeformat;
			if (width == height)
			{
				shapeformat = "Square";
			}
			else
			{
				shapeformat = "Wide";
			}

			Bitmap b = UCApplications.ResizeImageMemoryBMP(bitmap, 0, 0, bitmap.Width, bitmap.Height, targetsize, targetsize);

			string SquareorWide = basename.ToUpper() + "-" + shapeformat + width.ToString() + "x" + height.ToString() + "Logo.targetsize-" + targetsize.ToString() + ".png";
			string resourcename = "Assets\\" + SquareorWide;
			string thefilename = this._Current_RepackageMsix.GetTempFolder() + "\\" + resourcename;

			b.Save(thefilename, ImageFormat.Png);

			Ingredient ing = new Ingredient(thefilename, resourcename);
			_Current_RepackageMsix.ingredients.AddToList(ing);

			string SquareorWide2 = basename.ToUpper() + "-" + shapeformat + width.ToString() + "x" + height.ToString() + "Logo.targetsize-" + targetsize.ToString() + "_altform-unplated.png";
			string resourcename2 = "Assets\\" + SquareorWide2;
			string thefilename2 = this._Current_RepackageMsix.GetTempFolder() + "\\" + resourcename2;

			b.Save(thefilename2, ImageFormat.Png);

			b.Dispose();

			Ingredient ing2 = new Ingredient(thefilename2, resourcename2);
			_Current_RepackageMsix.ingredients.AddToList(ing2);
		}

		/// <summary>
		/// Copies the raw image bytes into a bitmap of the given format and copies the mask bytes
		/// into a mask bitmap. The mask is then scaled to the image size with bicubic
		/// interpolation. Each result pixel takes its alpha from the mask's red channel and its
		/// color from the image. dibData must not be longer than the locked image buffer, because
		/// Marshal.Copy writes dibData.Length bytes.
		/// </summary>
		private Bitmap CreateBitmapFromDIB(byte[] dibData, int dibWidth, int dibHeight, byte[] maskData, int maskWidth, int maskHeight, System.Drawing.Imaging.PixelFormat pixelFormat)
		{
			Bitmap dibImage = new Bitmap(dibWidth, dibHeight, pixelFormat);
			System.Drawing.Imaging.BitmapData dibBitmapData = dibImage.LockBits(new Rectangle(0, 0, dibImage.Width, dibImage.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, dibImage.PixelFormat);
			System.Runtime.InteropServices.Marshal.Copy(dibData, 0, dibBitmapData.Scan0, dibData.Length);
			dibImage.UnlockBits(dibBitmapData);

			Bitmap maskImage = new Bitmap(maskWidth, maskHeight);
			
				System.Drawing.Imaging.BitmapData maskBitmapData = maskImage.LockBits(new Rectangle(0, 0, maskWidth, maskHeight), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
				System.Runtime.InteropServices.Marshal.Copy(maskData, 0, maskBitmapData.Scan0, maskData.Length);
				maskImage.UnlockBits(maskBitmapData);

			Bitmap resizedMaskImage = new Bitmap(dibWidth, dibHeight);
			using (Graphics g = Graphics.FromImage((Image)resizedMaskImage))
			{
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g.DrawImage(maskImage, 0, 0, dibWidth, dibHeight);
			}

			Bitmap resultImage = new Bitmap(dibWidth, dibHeight, pixelFormat);
			for (int y = 0; y < dibHeight; y++)
			{
				for (int x = 0; x < dibWidth; x++)
				{
					Color pixelColor = dibImage.GetPixel(x, y);
					Color maskPixelColor = resizedMaskImage.GetPixel(x, y);

					// Combine the DIB pixel color with the alpha channel from the mask image
					Color resultPixelColor = Color.FromArgb(maskPixelColor.R, pixelColor.R, pixelColor.G, pixelColor.B);

					resultImage.SetPixel(x, y, resultPixelColor);
				}
			}
			return resultImage;
		}

		/// <summary>
		/// The data is read as unpadded 4-byte pixels with alpha in the fourth byte. For example,
		/// with width 2, pixel (1,1) starts at offset (1*2+1)*4 = 12 and its alpha is byte 15. The
		/// data must hold at least width*height*4 bytes.
		/// </summary>
		private byte[] ExtractMaskDataFromDIB(byte[] dibData, int width, int height)
		{
			byte[] maskData = new byte[width * height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int offset = (y * width + x) * 4; // 4 bytes per pixel (RGBA)
					byte alpha = dibData[offset + 3]; // Get the alpha channel value
					maskData[y * width + x] = alpha; // Set the mask value to the alpha value
				}
			}
			return maskData;
		}
		#region validation calls

		/// <summary>
		/// An empty name, or one the Validate_DisplayName_String extension rejects, marks the box
		/// red. An accepted name is stored for the naming of the logo files, launcher, manifest Id
		/// and JSON id.
		/// </summary>
		private bool Validate_DisplayName()
		{
			if (this.TB_DisplayName.Text.Length == 0)
			{
				this.TB_DisplayName.BorderBrush = Brushes.Red;
				return false;
			}

			if (!this.TB_DisplayName.Text.Validate_DisplayName_String())
			{
				this.TB_DisplayName.BorderBrush = Brushes.Red;
				return false;
			}
			else
			{
				// Resetting to black clears any red left from an earlier failed attempt.
				this.TB_DisplayName.BorderBrush = Brushes.Black;
				_DisplayName = this.TB_DisplayName.Text;
				return true;
			}
		}

		/// <summary>
		/// Empty text and the "***" marker are rejected. Text that passes
		/// Validate_ExecutableAnyCase_String is accepted. Text that fails it gets a second chance
		/// with the full-path check only when a PSF is present. The text is stored as entered,
		/// relative or full.
		/// </summary>
		private bool Validate_Executable()
		{
			if (this.TB_Executable.Text.Length == 0)
			{
				this.TB_Executable.BorderBrush = Brushes.Red;
				return false;
			}

			if (this.TB_Executable.Text.StartsWith("***"))
			{
				this.TB_Executable.BorderBrush = Brushes.Red;
				return false;
			}

			if (!Statics.Validate_ExecutableAnyCase_String(this.TB_Executable.Text))
			{

				if (this._PsfInUse)
				{
					if (!Statics.Validate_ExecutableAnyCase_FullPath_String(this.TB_Executable.Text))
					{
						this.TB_Executable.BorderBrush = Brushes.Red;
						return false;
					}
				}
				else
				{
					this.TB_Executable.BorderBrush = Brushes.Red;
					return false;
				}
			}

			this.TB_Executable.BorderBrush = Brushes.Black;
			_ExecutablePath = this.TB_Executable.Text;
			return true;
		}

		/// <summary>
		/// An empty description is replaced by the literal "Description", which ProcessAppXManifest
		/// writes into the visual elements.
		/// </summary>
		private bool Validate_Description()
		{
			if (this.TB_Description.Text.Length == 0)
			{
				this.TB_Description.BorderBrush = Brushes.Black;
				_Description = "Description";
				return true;
			}

			this.TB_Description.BorderBrush = Brushes.Black;
			_Description = this.TB_Description.Text;
			return true;
		}

		/// <summary>
		/// An empty box leaves _Arguments null, so the JSON entry gets null arguments.
		/// </summary>
		private bool Validate_Arguments()
		{
			if (this.TB_Arguments.Text.Length == 0)
			{
				this.TB_Arguments.BorderBrush = Brushes.Black;
				_Arguments = null;
				return true;
			}

			this.TB_Arguments.BorderBrush = Brushes.Black;
			_Arguments = this.TB_Arguments.Text;
			return true;
		}

		/// <summary>
		/// An empty box leaves _IconPath null, so ProcessIcon takes the icon from the executable.
		/// Otherwise the text must pass the same full-path check used for executables.
		/// </summary>
		private bool Validate_Icon()
		{
			if (this.TB_Icon.Text.Length == 0)
			{
				this.TB_Icon.BorderBrush = Brushes.Black;
				_IconPath = null;
				return true;
			}

			if (this.TB_Icon.Text.StartsWith("***"))
			{
				this.TB_Icon.BorderBrush = Brushes.Red;
				return false;
			}

			if (!Statics.Validate_ExecutableAnyCase_FullPath_String(this.TB_Icon.Text))
			{
				this.TB_Icon.BorderBrush = Brushes.Red;
				return false;
			}

			this.TB_Icon.BorderBrush = Brushes.Black;
			_IconPath = this.TB_Icon.Text;
			return true;
		}

		/// <summary>
		/// Without a PSF the working directory is null, and with a PSF an empty box gives "".
		/// ProcessJson writes "" in either case.
		/// </summary>
		private bool Validate_Working_Directory()
		{
			if (!this._PsfInUse)
			{
				this.TB_Working_Directory.BorderBrush = Brushes.Black;
				_Working_Directory = null;
				return true;
			}

			if (this.TB_Working_Directory.Text.Length == 0)
			{
				this.TB_Working_Directory.BorderBrush = Brushes.Black;

				_Working_Directory = "";

				return true;
			}

			this.TB_Working_Directory.BorderBrush = Brushes.Black;
			_Working_Directory = this.TB_Working_Directory.Text;
			return true;
		}
		#endregion
	}
}
