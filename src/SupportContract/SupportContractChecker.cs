/*
 * When the server component is installed and no support contract exists, records one starting
 * today; an existing contract is left unchanged.
 */
using System;
using CALVILIO.POS.Setup.Common;

namespace CALVILIO.POS.Setup.SupportContract;

public class SupportContractChecker
{
    public void Check()
	{
		if (!Util.IsAgoraServerInstalled)
			return;
		Util.Log.Debug("Comprobando contrato de mantenimiento...");
		if (!Util.ExistsSupportContract()) {
			var initialDate = DateTime.Today;
			Util.WriteSupportContract(DateTime.Today);
			Util.Log.Debug($"Actualizado contrato de mantenimiento a '{initialDate}'");
		}
	}
}
