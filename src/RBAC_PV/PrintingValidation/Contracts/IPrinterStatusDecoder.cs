using DalriZo.RBAC_PV.PrintingValidation.Models;

namespace DalriZo.RBAC_PV.PrintingValidation.Contracts
{
    /// <summary>
    /// Turns a model's status reply into a StatusDto and says whether it is ready to print.
    /// </summary>
    public interface IPrinterStatusDecoder
    {
        StatusDto Decode(byte[] payload);
        bool IsReady(StatusDto dto);
    }
}
