/*
 * Parameterless callbacks for license changes and finished analysis calculations.
 */
namespace Chameleon;

public delegate void LicenseChangedDelegate();

public delegate void AnalysisCalculatedDelegate();
