/*
 * Serializable record of the automatic-signing flag and the provisioning profile values.
 */
using System;

namespace Agens.Stickers
{
	[Serializable]
	public class SigningSettings
	{
		public bool AutomaticSigning;

		public string ProvisioningProfileSpecifier;
		public string ProvisioningProfile;
	}
}
