namespace GalneNix.Services
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// IModelBackendService contract.
    /// </summary>
    public interface IModelBackendService
    {
        /// <summary>
        /// Gets a model object from backend
        /// </summary>
        /// <typeparam name="T">Model Type</typeparam>
        /// <param name="uri">Request endpoint URI for given model type.</param>
        /// <returns>Model object</returns>
        Task<T> GetModelObject<T>(string uri);

        /// <summary>
        /// Gets a model object from backend
        /// </summary>
        /// <typeparam name="T">Model Type</typeparam>
        /// <param name="uri">Request endpoint URI for given model type.</param>
        /// <returns>Model object</returns>
        Task<T> GetModelObject<T>(Uri uri, bool isRetry = false);

        /// <summary>
        /// Posts a model object to the backend
        /// </summary>
        /// <typeparam name="T">Model Type</typeparam>
        /// <param name="uri">Request endpoint URI for given model type.</param>
        /// <param name="model">Model object that will be posted</param>
        /// <returns>Task</returns>
        Task PostModel<T>(Uri uri, T model, bool isRetry = false);

        /// <summary>
        /// String URI overload of PostModel, without the retry flag.
        /// </summary>
        Task PostModel<T>(string uri, T model);

        /// <summary>
        /// Puts a model object to the backend
        /// </summary>
        /// <typeparam name="T">Model Type</typeparam>
        /// <param name="uri">Request endpoint URI for given model type.</param>
        /// <param name="model">Model object that will be puted</param>
        /// <returns>Task</returns>
        Task PutModel<T>(string uri, T model);

        /// <summary>
        /// Puts a model object to the backend
        /// </summary>
        /// <typeparam name="T">Model Type</typeparam>
        /// <param name="uri">Request endpoint URI for given model type.</param>
        /// <param name="model">Model object that will be puted</param>
        /// <returns>Task</returns>
        Task PutModel<T>(Uri uri, T model, bool isRetry = false);

        /// <summary>
        /// Posts a model object to the backend
        /// </summary>
        /// <typeparam name="T">Model Type</typeparam>
        /// <param name="uri">Request endpoint URI for given model type.</param>
        /// <param name="model">Model object that will be posted</param>
        /// <returns>Task</returns>
        Task<HttpResponseMessage> PostWithResponse<T>(Uri uri, T model, bool isRetry = false);
    }
}
