/*
 * Parameterless callback type signalling that a layer was selected.
 */
namespace Chameleon.Settings;

public delegate void LayerSelected();
