namespace DalriZo.PrintingValidation.Contracts
{
    /// <summary>
    /// The view that shows a print-validation status.
    /// </summary>
    public interface IPrinterStatusUi
    {
    }
}
