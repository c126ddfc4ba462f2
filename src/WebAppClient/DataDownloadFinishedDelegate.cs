/*
 * Parameterless callback signalling that a data download has finished.
 */
namespace Chameleon.WebAppClient;

public delegate void DataDownloadFinishedDelegate();
