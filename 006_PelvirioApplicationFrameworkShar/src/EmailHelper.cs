/*
 * Builds a MIME message from an EmailCreation model and sends it either over ordinary SMTP with a
 * username and password, or to Office 365 SMTP with an OAuth2 token from CredentialsHelper. Each
 * public send method first replaces the response for its own asynchronous flow. Message building
 * and the shared Office 365 transport then append log lines to that same response. Exceptions are
 * caught at the send level and recorded in the response, so callers inspect SendSuccessful and
 * ErrorMessages instead of catching.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Identity.Client;
using MimeKit;
using Pelvirio.ApplicationFramework.Models.General.EmailSending;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Pelvirio.ApplicationFramework.Shared.EmailTools
{
	/// <summary>
	/// Builds MIME messages and sends them over basic or OAuth SMTP, collecting log lines in a
	/// response held separately for each asynchronous call flow.
	/// </summary>
	public class EmailHelper
	{
		/// <summary>
		/// AsyncLocal gives each send its own response. A value set at the start of a send method
		/// flows into the synchronous and awaited helpers it calls, so their log lines land in the
		/// right response.
		/// </summary>
		static readonly AsyncLocal<EmailSendResponse> emailResponse = new AsyncLocal<EmailSendResponse>();

		/// <summary>
		/// The response for the current asynchronous call flow, so concurrent sends keep their own
		/// log and result.
		/// </summary>
		static EmailSendResponse EmailResponse
		{
			// Created lazily, so CreateEmailMessage called on its own, outside a send, still has a
			// log to write to.
			get { return emailResponse.Value ?? (emailResponse.Value = new EmailSendResponse()); }
			set { emailResponse.Value = value; }
		}

		public static MimeMessage CreateEmailMessage(EmailCreation EmailModel)
		{
			try
			{
				EmailResponse.LogMessages.Add("Email Helper - Construct Mime Message");

				//Create Email Message
				var message = new MimeMessage();


				//From 
				EmailResponse.LogMessages.Add("Email Helper - Generate From");
				MailboxAddress EmailFromAddress = new MailboxAddress(EmailModel.FromEmailAddressName, EmailModel.FromEmailAddress);
				message.From.Add(EmailFromAddress);

				// Recipients are added with an empty display name. Each list must be non-null, or
				// the NullReferenceException reaches the caller.
				EmailModel.ToEmailAddresses.ForEach(em => message.To.Add(new MailboxAddress(string.Empty, em)));
				EmailModel.CCEmailAddresses.ForEach(em => message.Cc.Add(new MailboxAddress(string.Empty, em)));
				EmailModel.BCCEmailAddresses.ForEach(em => message.Bcc.Add(new MailboxAddress(string.Empty, em)));

				message.Subject = EmailModel.SubjectLine;

				//Add content
				EmailResponse.LogMessages.Add("Email Helper - Construct content");
				var bodyBuilder = new BodyBuilder();
				// The body is set either as HTML or as plain text, never both, so the message
				// carries no alternative part.
				if (EmailModel.IsBodyHtml)
					bodyBuilder.HtmlBody = EmailModel.EmailBody;
				else
					bodyBuilder.TextBody = EmailModel.EmailBody;

				// Paths that do not exist on disk are skipped without a log line or an error, so
				// the message is sent without them.
				EmailModel.Attachments.ForEach(att => {
					if (File.Exists(att))
					{
						EmailResponse.LogMessages.Add("Email Helper - Attach file: " + att);
						bodyBuilder.Attachments.Add(att);
					}
				});

				message.Body = bodyBuilder.ToMessageBody();

				EmailResponse.LogMessages.Add("Email Helper - Email Construction finished");

				return message;
			}
			catch (Exception ex)
			{
				// Exceptions leave this method; in both send methods they reach the outer catch
				// and are recorded in the response.
				throw ex;
			}
		}


		public static async Task<EmailSendResponse> SendEmail(EmailCreation EmailModel)
		{
			// Each send starts a new response for its own call flow.
			EmailResponse = new EmailSendResponse();

			try
			{
				EmailResponse.LogMessages.Add("Email Helper - Basic SMTP Start");

				var emailMessage = CreateEmailMessage(EmailModel);

				// A port of -1 means none was configured. For example, -1 with SSL gives 465, -1
				// without SSL gives 25, and 587 stays 587 whatever the SSL flag.
				int portNumber = EmailModel.SMTPSettings.SMTPPort != -1 ? EmailModel.SMTPSettings.SMTPPort
																		: EmailModel.SMTPSettings.SMTPUseSSL ?
																			465 : 25;

				// Auto lets MailKit use SSL on connect for port 465 and STARTTLS when the server
				// offers it on other ports. None never encrypts.
				SecureSocketOptions secureSocketOpt = EmailModel.SMTPSettings.SMTPUseSSL ? SecureSocketOptions.Auto
																					: SecureSocketOptions.None;

				EmailResponse.LogMessages.Add("Email Helper - Create SMTP Client");
				// The using block disposes the client even when a step throws. The 30000 ms
				// timeout applies to each network operation.
				using (var client = new SmtpClient())
				{
					//Connect
					client.Timeout = 30000;
					await client.ConnectAsync(EmailModel.SMTPSettings.SMTPHost, portNumber, secureSocketOpt);

					//Authenticate
					await client.AuthenticateAsync(EmailModel.SMTPSettings.SMTPUsername, EmailModel.SMTPSettings.SMTPPassword);

					//Send
					EmailResponse.LogMessages.Add("Email Helper - Send");
					await client.SendAsync(emailMessage);
					await client.DisconnectAsync(true);
				}

				EmailResponse.LogMessages.Add("Email Helper - Basic SMTP End");
				EmailResponse.LogMessages.Add("Email Helper - End");


			}
			catch (Exception ex)
			{
				// The log entries added before the failure stay in the response and show how far
				// the send got.
				EmailResponse.SendSuccessful = false;
				EmailResponse.ErrorMessages = "ERROR sending Basic SMTP email: " + Environment.NewLine + ExceptionParser.GetInnerException(ex);
			}
			return EmailResponse;

		}

		public static async Task<EmailSendResponse> SendEmailViaSMTPOAuthToExchange(EmailCreation EmailModel)
		{
			EmailResponse = new EmailSendResponse();

			try
			{
				EmailResponse.LogMessages.Add("Email Helper - OAuth2 SMTP Start");

				var emailMessage = CreateEmailMessage(EmailModel);
				// The sender's address is used as the SMTP user for the app-only token, which has
				// no signed-in account of its own.
				MailboxAddress EmailFromAddress = new MailboxAddress(string.Empty, EmailModel.FromEmailAddress);
				SaslMechanismOAuth2 oAuth2;

				// This mode tries the certificate flow first. Any failure, whether in getting the
				// token or in sending, is logged, and the user sign-in flow is then tried. If that
				// also fails, the outer catch records the error.
				if (EmailModel.OAuthAuthenticationType == EmailCreation.OAuthType.ConfidentialToPublic)
				{
					try
					{
						EmailResponse.LogMessages.Add("Email Helper - To be sent using Confidential Client Flow");

						var authToken = await CredentialsHelper.GetO365ConfidentialClientOAuth2CredentialsAsync(EmailModel.SMTPSettings.CustomerTenantID);
						oAuth2 = new SaslMechanismOAuth2(EmailFromAddress.Address, authToken.AccessToken);

						await SendEmailToExchangeOnline(emailMessage, oAuth2);
					}
					catch (Exception ex)
					{
						EmailResponse.LogMessages.Add("ERROR sending email using Confidential OAuth Token: " + ex.Message);
						EmailResponse.LogMessages.Add("\nConfidential Client flow failed - now attempting Public Client flow");
						var authToken = await CredentialsHelper.GetO365PublicClientOAuth2CredentialsAsync(EmailModel.SMTPSettings.CustomerTenantID, EmailFromAddress.Address);
						// The user flow authenticates as the account that actually signed in,
						// which may differ from the From address.
						oAuth2 = new SaslMechanismOAuth2(authToken.Account.Username, authToken.AccessToken);
						await SendEmailToExchangeOnline(emailMessage, oAuth2);
					}												
				}
				else
				{

					// Any type other than Confidential, apart from the fallback mode above, takes
					// the user sign-in flow.
					if (EmailModel.OAuthAuthenticationType == EmailCreation.OAuthType.Confidential)
					{
						EmailResponse.LogMessages.Add("Email Helper - To be sent using Confidential Client Flow");

						var authToken = await CredentialsHelper.GetO365ConfidentialClientOAuth2CredentialsAsync(EmailModel.SMTPSettings.CustomerTenantID);
						oAuth2 = new SaslMechanismOAuth2(EmailFromAddress.Address, authToken.AccessToken);
					}
					else
					{
						EmailResponse.LogMessages.Add("Email Helper - To be sent using Public Client Flow");

						var authToken = await CredentialsHelper.GetO365PublicClientOAuth2CredentialsAsync(EmailModel.SMTPSettings.CustomerTenantID, EmailFromAddress.Address);
						oAuth2 = new SaslMechanismOAuth2(authToken.Account.Username, authToken.AccessToken);

					}
					EmailResponse.LogMessages.Add("OAuth Token obtained successfully");

					EmailResponse.LogMessages.Add("Email Helper - Create SMTP Client");

					await SendEmailToExchangeOnline(emailMessage, oAuth2);

					EmailResponse.LogMessages.Add("Email Helper - OAuth SMTP End");

				}
			}
			catch (Exception ex)
			{
				EmailResponse.SendSuccessful = false;
				EmailResponse.ErrorMessages = "ERROR sending OAuth SMTP email: " + Environment.NewLine + ExceptionParser.GetInnerException(ex);
			}
			return EmailResponse;
		}

		/// <summary>
		/// Always connects to the Office 365 endpoint on port 587 with StartTls, which fails if the
		/// server offers no STARTTLS. Its log line joins the caller's response through the flowing
		/// AsyncLocal.
		/// </summary>
		private static async Task SendEmailToExchangeOnline(MimeMessage EmailToSend, SaslMechanismOAuth2 OAuthToken)
		{

			using (var client = new SmtpClient())
			{
				//Client Configuration
				client.Timeout = 30000;

				await client.ConnectAsync("smtp.office365.com", 587, SecureSocketOptions.StartTls);

				await client.AuthenticateAsync(OAuthToken);

				EmailResponse.LogMessages.Add("Email Helper - Send");
				await client.SendAsync(EmailToSend);

				await client.DisconnectAsync(true);

			}
		}

	}
}
