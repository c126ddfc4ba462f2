namespace Chameleon.Settings;

/// <summary>
/// Signature for handlers called when the object selection changes.
/// </summary>
public delegate void ObjectSelectionChanged();

public delegate void LayerSelected();
