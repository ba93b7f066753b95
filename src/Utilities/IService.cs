namespace DalriZo.Utilities
{
    public interface IService
    {
        void InitializeService();
        void UnloadService();
    }
}
