Shader "Custom/InstancedWireframe" {
	SubShader {
		Tags { "RenderPipeline" = "UniversalPipeline" }
		Pass {
			Cull Off
			HLSLPROGRAM
			#pragma vertex vert
			#pragma fragment frag
			#include "PipeVisionLines.hlsl"

			struct PerInstanceData {
				float4x4 objectMatrix;
			};
			StructuredBuffer<PerInstanceData> _PerInstanceData;

			struct Attributes {
				float4 a : TEXCOORD0;
				float4 b : TEXCOORD1; // w: width in pixels
				float4 c : TEXCOORD2; // the face's third point
				uint flags : TEXCOORD3;
				uint instanceID : SV_InstanceID;
			};

			Varyings vert(Attributes v) {
				float4x4 objectMatrix = _PerInstanceData[v.instanceID].objectMatrix;
				return lineVertex(mul(objectMatrix, float4(v.a.xyz, 1)).xyz, mul(objectMatrix, float4(v.b.xyz, 1)).xyz, v.b.w, v.flags);
			}
			ENDHLSL
		}
	}
}
