/*
 * Saves and loads SerializableBase models as JSON text files, running serialization and file
 * access on a background task started with Task.Factory.StartNew. A write serializes the model and
 * stores the text while holding a lock on the file name string. A read parses the stored text and
 * returns null instead of throwing.
 */
using GalneNix.Models;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using System;

namespace GalneNix.Services
{
    public class LocalDataStorageService : ILocalDataStorageService
    {
        private readonly ISerializationService _serializationService;
        private readonly IFileStorageService _fileStorageService;

        public LocalDataStorageService(ISerializationService serializationService, IFileStorageService fileStorageService)
        {
            _serializationService = serializationService;
            _fileStorageService = fileStorageService;
        }

        public Task WriteModelToFileAsync<T>(string fileName, T model) where T : SerializableBase
        {
            return Task.Factory.StartNew(() =>
            {
                lock (fileName)
                {
                    var serializedModel = _serializationService.SerializeJsonString(model, true);
                    _fileStorageService.StoreText(fileName, serializedModel);
                } 
            });
        }

        public Task<T> ReadModelFromFileAsync<T>(string fileName) where T : SerializableBase
        {
            return Task.Factory.StartNew(() =>
            {
                string text = null;
                
                try
                {
                    text = _fileStorageService.ReadText(fileName);

                    // A missing or empty file yields null without any logging.
                    if (text != null && text != string.Empty)
                    {
                        return _serializationService.ParseJsonString<T>(text, true);
                    }
                }
                catch (Exception e)
                {
                    // Read or parse failures are logged with the file name and whatever text was
                    // read, which is still null if ReadText itself threw.
                    Log.Exception(e);
                    Log.Error(string.Format("Tried to read file: {0}"+ Environment.NewLine + Environment.NewLine +"With contents: {1}", fileName, text));
                }

                return null;
            });
        }
    }
}
