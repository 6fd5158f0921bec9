/*
 * Shows an update dialog and then either unpacks a CRM add-in package or launches a signed setup
 * program. ApplyVersion builds the download path and opens UpdateForm. Its Download,
 * CancelDownload and Install events drive the flow: download on a worker thread, report progress
 * and the outcome back on the UI thread, then call InstallVersion. InstallVersion derives the same
 * temp path on its own, so both path expressions must stay identical. The task result is false
 * only when the dialog returns Cancel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Common.Windows.Forms;
using IXRIRIX.Common.Windows.Utils;

namespace IXRIRIX.Common.Windows.Application
{
	public class WindowsDefaultVersionCheckerService : BaseDefaultVersionCheckerService
	{
		#region Public Methods

		public override Task<bool> ApplyVersion (VersionResult version)
		{
			string fileName = Path.Combine( Common.Platform.Platform.Current.IntegratorTempFolder, Path.GetFileName( version.DownloadUrl ) );

			return UiUtils.ExecuteUiNonblocking( delegate
				{
					// Null until the first Download event, so an early CancelDownload or dialog
					// cancel does nothing.
					CancellationTokenSource downloadCt = null;

					using( UpdateForm f = new UpdateForm( version ) )
					{
						f.Install += delegate (object sender, System.EventArgs args)
							{
								try
								{
									InstallVersion( version, f );
								}
								catch( Exception ex )
								{
									MessageBoxUtils.ShowException( ex, "Error", f );
									f?.ForceClose();
								}
							};

						f.CancelDownload += delegate { downloadCt?.Cancel(); };

						f.Download += async delegate (object sender, System.EventArgs args)
							{
								Exception ex = null;

								// Each Download event creates a new source, so a retry never
								// reuses a token that was already cancelled.
								downloadCt = new CancellationTokenSource();

								try
								{
									await Task.Run( () => DownloadWithProgress( fileName, version, downloadCt?.Token ?? CancellationToken.None, progress => f.SmartInvoke( () => f.DownloadProgress = (int)progress ) ), downloadCt?.Token ?? CancellationToken.None );
								}
								catch( Exception e )
								{
									ex = e;
								}
								finally
								{
									// The outcome is reported on the form's thread. Cancellation
									// is checked before the error, so an exception caused by
									// cancelling is shown as "Operation canceled" rather than as a
									// download error.
									f.SmartInvoke( () =>
										{
											bool canceled = downloadCt?.IsCancellationRequested ?? false;
											bool error = ex != null;

											if( canceled )
											{
												f.DownloadFinished( new UserFriendlyException( "Operation canceled" ) );
											}
											else if( error )
											{
												f.DownloadFinished( new UserFriendlyException( "There was an error downloading the upgrade", ex ) );
											}
											else
											{
												f.DownloadFinished();
											}
										} );
								}
							};

						// Cancelling the dialog also stops any download still running before the
						// task returns false.
						if( f.ShowDialog() == System.Windows.Forms.DialogResult.Cancel )
						{
							downloadCt?.Cancel();
							return false;
						}
					}

					return true;
				} );
		}

		#endregion


		#region Private Methods

		internal void InstallVersion (VersionResult version, UpdateForm f)
		{
			string setupFile = Path.Combine( Common.Platform.Platform.Current.IntegratorTempFolder, Path.GetFileName( version.DownloadUrl ) );

			try
			{
				// A CRM add-in delivered as a .zip is only extracted; no process is started. For
				// example, ...\Foo.zip unpacks into ExtraCrmsFolder\Foo.
				if( version.IsCrmAddin && Path.GetExtension( setupFile ).Equals( ".zip", StringComparison.OrdinalIgnoreCase ) )
				{
					using( ZipArchive archive = ZipFile.OpenRead( setupFile ) )
					{
						string crmsRoot = Common.Platform.Platform.Current.ExtraCrmsFolder;
						string crmFolderName = Path.GetFileNameWithoutExtension( setupFile );
						string crmFolder = Path.Combine( crmsRoot, crmFolderName );

						if( !Directory.Exists( crmFolder ) )
							Directory.CreateDirectory( crmFolder );

						// The trailing separator keeps a sibling such as ...\FooBar from passing
						// the prefix test for ...\Foo.
						string crmFolderRoot = Path.GetFullPath( crmFolder ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;

						foreach( ZipArchiveEntry entry in archive.Entries )
						{
							// Every entry must resolve inside the target folder. For example,
							// "..\x" resolves beside Foo, fails the check, and the outer catch
							// reports it.
							string destination = Path.GetFullPath( Path.Combine( crmFolder, entry.FullName ) );

							if( !destination.StartsWith( crmFolderRoot, StringComparison.OrdinalIgnoreCase ) )
								throw new InvalidOperationException( "The package contains an entry outside its folder: " + entry.FullName );

							// An entry with an empty Name is a directory entry, so only the folder
							// is created.
							if( string.IsNullOrEmpty( entry.Name ) )
							{
								Directory.CreateDirectory( destination );
								continue;
							}

							// Parent folders are created first, and existing files are
							// overwritten.
							Directory.CreateDirectory( Path.GetDirectoryName( destination ) );
							entry.ExtractToFile( destination, true );
						}
					}

					// A successful extraction closes the dialog with OK, so ApplyVersion returns
					// true.
					if( f != null )
					{
						f.DialogResult = System.Windows.Forms.DialogResult.OK;
						f.ForceClose();
					}

					return;
				}

				string appDir = Path.GetDirectoryName( System.Windows.Forms.Application.ExecutablePath );
				// With appDir C:\App, this produces PRODUCTFOLDER=""C:\App"".
				string processArgs = "PRODUCTFOLDER=\"\"" + appDir + "\"\"";

				Logger.Info( "Installing: " + setupFile + ", params: " + processArgs + ", path: " + appDir );

				// The checks run in this order: a thumbprint must be readable, it must be
				// non-empty, the authorized list must be non-empty, and the thumbprint must appear
				// in that list (ignoring case). Any failure throws before the setup program is
				// started.
				if( !CertificateUtils.TryGetCertificateThumbrintFromFile( setupFile, out string thumb, out Exception thumbException ) )
					throw new InvalidOperationException( "The setup is not signed: " + thumbException.Message );

				if( thumb.IsNullOrEmpty() )
					throw new InvalidOperationException( "The setup is not signed!" );

				string[] authorizedThumbprints = Branding.Branding.Other.AuthorizedThumbprints.Value;

				if( authorizedThumbprints.Length == 0 )
					throw new InvalidOperationException( "No authorized thumbprints found!" );

				string thumbPrints = string.Join( ", ", authorizedThumbprints );

				Logger.Trace( "Authorized thumbrints: " + thumbPrints + ", file thumbprint: " + thumb );

				if( !authorizedThumbprints.Contains( thumb, StringComparer.OrdinalIgnoreCase ) )
					throw new InvalidOperationException( "Certificate mismatch!" );

				// Les passamos los parámetros enter comillas porque el instalador WiX del CRM delimita 
				// la ruta de instalación por comillas. Si no las ponemos el installa va a nuestra carpeta y no a 
				// app
				Process.Start( setupFile, processArgs );
				// The current process ends right after the setup starts, so nothing after this
				// line runs.
				Process.GetCurrentProcess().Kill();
			}
			catch( Exception e )
			{
				// A Win32Exception, which Process.Start raises when the launch fails, is wrapped
				// so its message is shown as a user-facing error. The dialog is then closed.
				if( e is System.ComponentModel.Win32Exception w )
					e = new UserFriendlyException( w.Message, e );

				MessageBoxUtils.ShowException( e, "Error", f );
				f?.ForceClose();
			}
		}

		#endregion
	}
}
