/*
 * Turns a transition effect JSON into an effect chosen by its "type": either a camera movement
 * read from "parameters", or a proxy around an effect fetched by ID from the given source. Any
 * other type, and a proxy without a source, yields null.
 */
using System.Globalization;
using ZALVITIX.Core.Json.Linq;
using UnityEngine;

namespace ZALVITIX.Core.IO
{
    class TransitionEffectJsonDeserializer
    {
        public ITransitionEffect FromJson(JToken json, ITransitionEffectSource transitionEffectSource)
        {
            string type          = json.Value<string>("type");
            var    parameters    = json["parameters"];
            
            ITransitionEffect transitionEffect = null;

            // Type matching is exact and case-sensitive, so "CameraMovement" falls through and
            // gives null.
            switch (type)
            {
                case "cameraMovement":
                    transitionEffect = ReadCameraMovementTransitionEffect(parameters);
                    break;

                case "proxyTransitionEffect":
                    transitionEffect = ReadProxyTransitionEffect(parameters, transitionEffectSource);
                    break;
            }

            return transitionEffect;
        }

        private ITransitionEffect ReadCameraMovementTransitionEffect(JToken parameters)
        {
            // All four vector strings are required, since ReadVectorFromString splits each one
            // directly.
            string     startPositionString   = parameters.Value<string>("startPosition");
            string     startRotationString   = parameters.Value<string>("startRotation");           
            Vector3    startPosition         = ReadVectorFromString(startPositionString);
            Vector3    startRotationRaw      = ReadVectorFromString(startRotationString);
            // Rotations are stored as Euler angles, which Quaternion.Euler reads in degrees; for
            // example, "0,90,0" is a quarter turn about the y axis.
            Quaternion startRotation         = Quaternion.Euler(startRotationRaw);

            string     endPositionString     = parameters.Value<string>("endPosition");
            string     endRotationString     = parameters.Value<string>("endRotation");            
            Vector3    endPosition           = ReadVectorFromString(endPositionString);
            Vector3    endRotationRaw        = ReadVectorFromString(endRotationString);
            Quaternion endRotation           = Quaternion.Euler(endRotationRaw);
           
            float duration                   = parameters.Value<float>("duration");

            return new CameraMovementTransitionEffect(startPosition, endPosition, startRotation, endRotation, duration);
        }

        private ITransitionEffect ReadProxyTransitionEffect(JToken parameters, ITransitionEffectSource transitionEffectSource)
        {
            string realTransitionEffectId       = parameters.Value<string>("realTransitionEffectId");
            if (transitionEffectSource != null)
            {
                // The real effect is fetched now, at deserialization, not when the proxy runs.
                ITransitionEffect realTransitionEffect = transitionEffectSource.GetTransitionEffect(realTransitionEffectId);
                return new ProxyTransitionEffect(realTransitionEffect);
            }

            return null;
        }

        /// <summary>
        /// Parses comma-separated floats with the invariant culture, so the decimal separator is
        /// always a dot: "1.5,2,-3" gives (1.5, 2, -3). Fewer than three parts leave the rest at 0,
        /// so "4,5" gives (4, 5, 0).
        /// </summary>
        private Vector3 ReadVectorFromString(string vectorString)
        {
            string[] tokens     = vectorString.Split(',');

            float[]  tokensF    = new float[3];
            for(int i=0;i< tokens.Length;i++)
            {
                tokensF[i] = float.Parse(tokens[i], CultureInfo.InvariantCulture);
            }

            return new Vector3(tokensF[0], tokensF[1], tokensF[2]);
        }
    }
}
