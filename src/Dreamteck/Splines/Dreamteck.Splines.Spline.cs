/*
 * Declares two void callback types for spline events that take no parameters, so any handler must
 * have no arguments.
 */
using Dreamteck.Splines.Primitives;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Dreamteck.Splines;

public delegate void SplineReachHandler();
public delegate void EmptySplineHandler();
