/*
 * Obtains Microsoft identity platform tokens for sending mail through Office 365, either as the
 * application itself with a certificate or on behalf of a signed-in user. Both methods read the
 * shared static client ID, so it must be set before either runs. The user path keeps its token
 * cache on disk and tries it silently before asking for an interactive sign-in. Any failure is
 * rethrown as a plain Exception whose text carries only the underlying message.
 */
using Microsoft.Identity.Client;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Pelvirio.ApplicationFramework.Shared.EmailTools
{
	public class CredentialsHelper
	{
		/// <summary>
		/// Used as the client ID by both token methods; assigning it changes every later call in
		/// the process.
		/// </summary>
		public static string EntraAppID { get; set; } = "YOUR_ENTRA_APP_ID";

		/// <summary>
		/// OAuth 2.0 authentication using a confidential client application with a certificate
		/// </summary>
		public static async Task<AuthenticationResult> GetO365ConfidentialClientOAuth2CredentialsAsync(string tenantId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				string entraAuthority = $"https://login.microsoftonline.com/{tenantId}/";
				// The certificate path is relative, so it resolves against the process's current
				// directory, and the file is loaded again on every call.
				X509Certificate2 SecurityCert = new X509Certificate2("PelvirioEntraAppCert.pfx", "CERTIFICATE_PASSWORD");

				//Create Confidential Client Application 
				var options = new ConfidentialClientApplicationOptions
				{
					ClientId = EntraAppID,
					TenantId = tenantId,
				};

				// A new confidential client is built on each call, and the authority URL is built
				// from the tenant ID.
				var confidentialClientApplication = ConfidentialClientApplicationBuilder.CreateWithApplicationOptions(options)
					.WithCertificate(SecurityCert)
					.WithAuthority(new Uri(entraAuthority), true)
					.Build();


				//Obtain Token
				var scopes = new string[] { "https://outlook.office.com/.default" };

				// The client-credentials grant accepts only a resource's .default scope, which
				// yields whatever application permissions the app holds for Outlook.
				var authToken = await confidentialClientApplication.AcquireTokenForClient(scopes)
																	.ExecuteAsync(cancellationToken);
				return authToken;
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to continue without OAuth Token - Error :" + Environment.NewLine + ex.Message);
			}

		}

		/// <summary>
		/// OAuth 2.0 authentication using a client application that the user logs in to
		/// </summary>
		public static async Task<AuthenticationResult> GetO365PublicClientOAuth2CredentialsAsync(string tenantId, string EmailAddressForToken, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				//Create Public Client Application 
				var options = new PublicClientApplicationOptions
				{
					ClientId = EntraAppID,
					TenantId = tenantId,
					RedirectUri = "http://localhost"
				};

				var publicClientApplication = (PublicClientApplication)PublicClientApplicationBuilder.CreateWithApplicationOptions(options).Build();

				var storageProperties = new Microsoft.Identity.Client.Extensions.Msal.StorageCreationPropertiesBuilder("PelvirioOAuthSMTP", Helpers.FilePathUtils.PelvirioFolderInDocuments)
														.Build();

				var cacheHelper = Microsoft.Identity.Client.Extensions.Msal.MsalCacheHelper.CreateAsync(storageProperties).GetAwaiter().GetResult();
				// Attaching the persistent cache lets the silent call below find tokens from
				// earlier runs; the offline_access scope lets a refresh token be kept there.
				cacheHelper.RegisterCache(publicClientApplication.UserTokenCache);


				//Obtain Token
				var scopes = new string[] { "email", "offline_access", "https://outlook.office.com/SMTP.Send" };


				// The email address is the login hint. When no usable cached token exists for it,
				// MSAL throws MsalUiRequiredException, and the catch opens a browser sign-in that
				// redirects to localhost.
				try
				{
					//Obtain token from cache
					return await publicClientApplication.AcquireTokenSilent(scopes, EmailAddressForToken)
														.ExecuteAsync(cancellationToken);

				}
				catch (MsalUiRequiredException)
				{
					//Obtain Token interactively
					return await publicClientApplication.AcquireTokenInteractive(scopes)
														.WithLoginHint(EmailAddressForToken)
														.ExecuteAsync(cancellationToken);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to continue without OAuth Token - Error :" + Environment.NewLine + ex.Message);
			}

		}
	}
}
