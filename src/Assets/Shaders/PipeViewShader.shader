Shader "Custom/PipeViewShader" {
	SubShader {
		Tags { "RenderPipeline" = "UniversalPipeline" }
		Pass {
			Cull Off
			HLSLPROGRAM
			#pragma vertex vert
			#pragma fragment frag
			#include "PipeVisionLines.hlsl"

			struct Attributes {
				float4 a : TEXCOORD0;
				float4 b : TEXCOORD1; // w: width in pixels
				uint flags : TEXCOORD2;
			};

			Varyings vert(Attributes v) {
				return lineVertex(v.a.xyz, v.b.xyz, v.b.w, v.flags);
			}
			ENDHLSL
		}
	}
}
