<?xml version="1.0" encoding="utf-8"?>
<!--
  Shapes the generated output.xml (a DocBook 5 article) into the DocBook subset that RtfOutput
  renders, so that nothing is dropped unseen:
  - article: title, info (cover and the six header/footer annotations), inline sections and topic
    sections with xml:id and title; every inline section gets a title, or RtfOutput drops it;
  - where RtfOutput reads elements only (section bodies, list items, header/footer annotations),
    text, fields and inline markup are wrapped in a para, and errortext becomes a para;
  - link/@url or @xlink:href becomes link/@linkend, and an empty link shows its target;
  - a variablelist outside a section body becomes paras (bold term, line break, italic text);
  - tables keep only what RtfOutput reads: col widths in NN%, one header row of th, body rows of td
    (extra header rows, footer rows and loose rows go to the body), and the row and cell classes;
  - programlisting line ends become <?lb?>, since RtfOutput joins lines;
  - an image keeps its print imagedata, or one without a role, which RtfOutput needs;
  - white space between two inline elements becomes a no-break space, since the loaded document
    drops white-space-only text; other text has its runs of white space reduced to one space;
  - unknown elements give way to their content.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:d="http://docbook.org/ns/docbook"
	xmlns="http://docbook.org/ns/docbook"
	exclude-result-prefixes="d">

	<xsl:output method="xml" encoding="utf-8" indent="no"/>

	<!-- Structure. -->

	<xsl:template match="/d:article">
		<article>
			<title><xsl:value-of select="d:title"/></title>
			<info>
				<cover>
					<xsl:call-template name="blocks">
						<xsl:with-param name="nodes" select="d:info/d:cover/node()"/>
						<xsl:with-param name="document" select="true()"/>
					</xsl:call-template>
				</cover>
				<xsl:for-each select="d:info/d:annotation[@role]">
					<annotation role="{@role}">
						<xsl:call-template name="blocks">
							<xsl:with-param name="nodes" select="node()"/>
						</xsl:call-template>
					</annotation>
				</xsl:for-each>
			</info>
			<xsl:apply-templates select="d:section[@role = 'inline']"/>
			<xsl:apply-templates select="d:section[@role = 'topic']"/>
		</article>
	</xsl:template>

	<xsl:template match="d:section[@role = 'topic']">
		<section role="topic">
			<xsl:copy-of select="@xml:id"/>
			<title><xsl:value-of select="d:title"/></title>
			<xsl:variable name="loose" select="node()[not(self::d:title or self::d:titleabbrev or self::d:info or self::d:section[@role = 'inline' or @role = 'topic'])]"/>
			<xsl:if test="$loose[self::* or self::text()[normalize-space()]]">
				<section role="inline">
					<title/>
					<xsl:call-template name="blocks">
						<xsl:with-param name="nodes" select="$loose"/>
						<xsl:with-param name="document" select="true()"/>
					</xsl:call-template>
				</section>
			</xsl:if>
			<xsl:apply-templates select="d:section[@role = 'inline']"/>
			<xsl:apply-templates select="d:section[@role = 'topic']"/>
		</section>
	</xsl:template>

	<xsl:template match="d:section[@role = 'inline']">
		<section role="inline">
			<title><xsl:value-of select="d:title"/></title>
			<xsl:call-template name="blocks">
				<xsl:with-param name="nodes" select="node()[not(self::d:title)]"/>
				<xsl:with-param name="document" select="true()"/>
			</xsl:call-template>
		</section>
	</xsl:template>

	<!--
	  The kind of a node: 'b' a block, 'i' inline content (text, a field, a line break, an inline
	  element), 'w' nothing to show (white space, comments, other instructions), 's' the title or a
	  subsection of a section.
	-->
	<xsl:template match="*" mode="kind">
		<xsl:choose>
			<xsl:when test="self::d:para or self::d:bridgehead or self::d:informaltable or self::d:table or self::d:programlisting or self::d:itemizedlist or self::d:orderedlist or self::d:simplelist or self::d:variablelist or self::d:mediaobject or self::d:errortext">b</xsl:when>
			<xsl:otherwise>i</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="text()" mode="kind">
		<xsl:choose>
			<xsl:when test="normalize-space(.)">i</xsl:when>
			<xsl:otherwise>w</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="processing-instruction()" mode="kind">
		<xsl:choose>
			<xsl:when test="name() = 'lb' or name() = 'twfield'">i</xsl:when>
			<xsl:otherwise>w</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="comment()" mode="kind">w</xsl:template>

	<!-- The parts of a section other than its body end a run. -->
	<xsl:template match="d:section/d:title | d:section/d:titleabbrev | d:section/d:info | d:section/d:section[@role = 'inline' or @role = 'topic']" mode="kind">s</xsl:template>

	<!--
	  Content where RtfOutput reads blocks only: each run of inline content becomes a para. A
	  variablelist stays one only in a section body or the cover ($document), which render it.
	-->
	<xsl:template name="blocks">
		<xsl:param name="nodes"/>
		<xsl:param name="document" select="false()"/>
		<xsl:for-each select="$nodes">
			<xsl:variable name="kind">
				<xsl:apply-templates select="." mode="kind"/>
			</xsl:variable>
			<xsl:choose>
				<xsl:when test="self::d:variablelist and $document">
					<xsl:apply-templates select="." mode="document"/>
				</xsl:when>
				<xsl:when test="self::d:errortext">
					<para>
						<xsl:apply-templates mode="inline"/>
					</para>
				</xsl:when>
				<xsl:when test="$kind = 'b'">
					<xsl:apply-templates select="." mode="inline"/>
				</xsl:when>
				<xsl:when test="$kind = 'i'">
					<xsl:variable name="previous">
						<xsl:apply-templates select="preceding-sibling::node()[not(self::comment() or self::text()[not(normalize-space())] or self::processing-instruction()[name() != 'lb' and name() != 'twfield'])][1]" mode="kind"/>
					</xsl:variable>
					<xsl:if test="$previous != 'i'">
						<para>
							<xsl:apply-templates select="." mode="run"/>
						</para>
					</xsl:if>
				</xsl:when>
			</xsl:choose>
		</xsl:for-each>
	</xsl:template>

	<!-- One node of a run of inline content, then the rest of the run. -->
	<xsl:template match="node()" mode="run">
		<xsl:apply-templates select="." mode="inline"/>
		<xsl:variable name="next">
			<xsl:apply-templates select="following-sibling::node()[not(self::comment() or self::text()[not(normalize-space())] or self::processing-instruction()[name() != 'lb' and name() != 'twfield'])][1]" mode="kind"/>
		</xsl:variable>
		<xsl:if test="$next = 'i'">
			<xsl:apply-templates select="following-sibling::node()[1]" mode="run"/>
		</xsl:if>
	</xsl:template>

	<!-- Inline content; the blocks RtfOutput renders inside a para or a table cell pass through. -->

	<xsl:template match="text()" mode="inline">
		<xsl:variable name="previous">
			<xsl:apply-templates select="preceding-sibling::node()[1]" mode="kind"/>
		</xsl:variable>
		<xsl:variable name="next">
			<xsl:apply-templates select="following-sibling::node()[1]" mode="kind"/>
		</xsl:variable>
		<xsl:choose>
			<xsl:when test="not(normalize-space(.))">
				<xsl:if test="$previous = 'i' and $next = 'i'">&#160;</xsl:if>
			</xsl:when>
			<xsl:otherwise>
				<xsl:if test="($previous = 'i' or $previous = 'w') and not(normalize-space(substring(., 1, 1)))">
					<xsl:text> </xsl:text>
				</xsl:if>
				<xsl:value-of select="normalize-space(.)"/>
				<xsl:if test="($next = 'i' or $next = 'w') and not(normalize-space(substring(., string-length(.))))">
					<xsl:text> </xsl:text>
				</xsl:if>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="processing-instruction('lb') | processing-instruction('twfield')" mode="inline">
		<xsl:copy/>
	</xsl:template>

	<xsl:template match="processing-instruction() | comment()" mode="inline"/>

	<xsl:template match="*" mode="inline">
		<xsl:apply-templates mode="inline"/>
	</xsl:template>

	<xsl:template match="d:emphasis | d:subscript | d:superscript" mode="inline">
		<xsl:element name="{local-name()}">
			<xsl:copy-of select="@role"/>
			<xsl:apply-templates mode="inline"/>
		</xsl:element>
	</xsl:template>

	<xsl:template match="d:link" mode="inline">
		<xsl:variable name="target" select="(@linkend | @*[local-name() = 'href' or local-name() = 'url'])[1]"/>
		<xsl:choose>
			<xsl:when test="$target">
				<link linkend="{$target}">
					<xsl:apply-templates mode="inline"/>
					<xsl:if test="not(normalize-space(.))">
						<xsl:value-of select="$target"/>
					</xsl:if>
				</link>
			</xsl:when>
			<xsl:otherwise>
				<xsl:apply-templates mode="inline"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="d:para" mode="inline">
		<para>
			<xsl:copy-of select="@role | @class"/>
			<xsl:apply-templates mode="inline"/>
		</para>
	</xsl:template>

	<xsl:template match="d:bridgehead" mode="inline">
		<bridgehead>
			<xsl:copy-of select="@role"/>
			<xsl:attribute name="renderas">
				<xsl:choose>
					<xsl:when test="@renderas = 'other' or @renderas = 'sect1' or @renderas = 'sect2' or @renderas = 'sect3' or @renderas = 'sect4' or @renderas = 'sect5'">
						<xsl:value-of select="@renderas"/>
					</xsl:when>
					<xsl:otherwise>sect5</xsl:otherwise>
				</xsl:choose>
			</xsl:attribute>
			<xsl:apply-templates mode="inline"/>
		</bridgehead>
	</xsl:template>

	<!-- Line ends become line breaks; the first and the last are dropped. -->
	<xsl:template match="d:programlisting" mode="inline">
		<programlisting>
			<xsl:apply-templates mode="listing"/>
		</programlisting>
	</xsl:template>

	<xsl:template match="text()" mode="listing" priority="1">
		<xsl:variable name="start">
			<xsl:choose>
				<xsl:when test="not(preceding-sibling::node()) and starts-with(., '&#10;')">2</xsl:when>
				<xsl:otherwise>1</xsl:otherwise>
			</xsl:choose>
		</xsl:variable>
		<xsl:variable name="text" select="substring(., $start)"/>
		<xsl:call-template name="lines">
			<xsl:with-param name="text">
				<xsl:choose>
					<xsl:when test="not(following-sibling::node()) and substring($text, string-length($text)) = '&#10;'">
						<xsl:value-of select="substring($text, 1, string-length($text) - 1)"/>
					</xsl:when>
					<xsl:otherwise>
						<xsl:value-of select="$text"/>
					</xsl:otherwise>
				</xsl:choose>
			</xsl:with-param>
		</xsl:call-template>
	</xsl:template>

	<xsl:template match="node()" mode="listing">
		<xsl:apply-templates select="." mode="inline"/>
	</xsl:template>

	<xsl:template name="lines">
		<xsl:param name="text"/>
		<xsl:choose>
			<xsl:when test="contains($text, '&#10;')">
				<xsl:value-of select="substring-before($text, '&#10;')"/>
				<xsl:processing-instruction name="lb"/>
				<xsl:call-template name="lines">
					<xsl:with-param name="text" select="substring-after($text, '&#10;')"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="$text"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<!-- A block that only wraps text; in a cell or a para the text stays in line. -->
	<xsl:template match="d:errortext" mode="inline">
		<xsl:apply-templates mode="inline"/>
	</xsl:template>

	<!-- Lists. A list title becomes a para before the list. -->

	<xsl:template match="d:itemizedlist | d:orderedlist" mode="inline">
		<xsl:apply-templates select="d:title" mode="caption"/>
		<xsl:element name="{local-name()}">
			<xsl:copy-of select="@numeration"/>
			<xsl:if test="floor(@startingnumber) = @startingnumber and @startingnumber &gt;= 1">
				<xsl:copy-of select="@startingnumber"/>
			</xsl:if>
			<xsl:for-each select="d:listitem">
				<listitem>
					<xsl:call-template name="blocks">
						<xsl:with-param name="nodes" select="node()"/>
					</xsl:call-template>
				</listitem>
			</xsl:for-each>
		</xsl:element>
	</xsl:template>

	<xsl:template match="d:simplelist" mode="inline">
		<simplelist>
			<xsl:copy-of select="@type"/>
			<xsl:for-each select="d:member">
				<member>
					<xsl:apply-templates mode="inline"/>
				</member>
			</xsl:for-each>
		</simplelist>
	</xsl:template>

	<xsl:template match="d:variablelist" mode="document">
		<xsl:apply-templates select="d:title" mode="caption"/>
		<variablelist>
			<xsl:for-each select="d:varlistentry">
				<varlistentry>
					<xsl:for-each select="d:term">
						<term>
							<xsl:apply-templates mode="inline"/>
						</term>
					</xsl:for-each>
					<xsl:for-each select="d:listitem">
						<listitem>
							<xsl:apply-templates mode="inline"/>
						</listitem>
					</xsl:for-each>
				</varlistentry>
			</xsl:for-each>
		</variablelist>
	</xsl:template>

	<xsl:template match="d:variablelist" mode="inline">
		<xsl:apply-templates select="d:title" mode="caption"/>
		<xsl:for-each select="d:varlistentry">
			<para>
				<emphasis role="strong">
					<xsl:for-each select="d:term">
						<xsl:if test="position() > 1">, </xsl:if>
						<xsl:value-of select="normalize-space(.)"/>
					</xsl:for-each>
				</emphasis>
				<xsl:processing-instruction name="lb"/>
				<emphasis>
					<xsl:value-of select="normalize-space(d:listitem)"/>
				</emphasis>
			</para>
		</xsl:for-each>
	</xsl:template>

	<xsl:template match="*" mode="caption">
		<para>
			<emphasis role="strong">
				<xsl:value-of select="normalize-space(.)"/>
			</emphasis>
		</para>
	</xsl:template>

	<!-- Tables. A table with no cell at all is left out: RtfOutput cannot size it. -->

	<xsl:template match="d:informaltable | d:table" mode="inline">
		<xsl:variable name="rows" select="d:thead/d:tr | d:tbody/d:tr | d:tfoot/d:tr | d:tr"/>
		<xsl:variable name="head" select="d:thead/d:tr[1]"/>
		<xsl:variable name="cols" select="d:col | d:colgroup/d:col"/>
		<xsl:apply-templates select="d:title | d:caption" mode="caption"/>
		<xsl:if test="$rows/d:td | $rows/d:th">
			<informaltable>
				<xsl:copy-of select="@class"/>
				<xsl:if test="not($cols[not(substring(@width, string-length(@width)) = '%' and floor(substring(@width, 1, string-length(@width) - 1)) = substring(@width, 1, string-length(@width) - 1))])">
					<xsl:for-each select="$cols">
						<col width="{@width}"/>
					</xsl:for-each>
				</xsl:if>
				<xsl:if test="$head">
					<thead>
						<tr>
							<xsl:for-each select="$head/d:th | $head/d:td">
								<th>
									<xsl:copy-of select="@align"/>
									<xsl:apply-templates mode="inline"/>
								</th>
							</xsl:for-each>
						</tr>
					</thead>
				</xsl:if>
				<tbody>
					<xsl:for-each select="$rows[not(count(. | $head) = count($head))]">
						<tr>
							<xsl:copy-of select="@class"/>
							<xsl:for-each select="d:td | d:th">
								<td>
									<xsl:copy-of select="@align | @valign | @indent | @class"/>
									<xsl:apply-templates mode="inline"/>
								</td>
							</xsl:for-each>
						</tr>
					</xsl:for-each>
				</tbody>
			</informaltable>
		</xsl:if>
	</xsl:template>

	<!-- Images: the unroled image first (its imageobject role aligns it), then the print one. -->

	<xsl:template match="d:mediaobject | d:inlinemediaobject" mode="inline">
		<xsl:variable name="screen" select="d:imageobject[d:imagedata[not(@role)][@fileref]][1]"/>
		<xsl:variable name="print" select="d:imageobject/d:imagedata[@role = 'print'][@fileref][1]"/>
		<xsl:variable name="any" select="d:imageobject/d:imagedata[@fileref][1]"/>
		<xsl:if test="$any">
			<mediaobject>
				<xsl:if test="$screen or not($print)">
					<imageobject>
						<xsl:copy-of select="$screen/@role"/>
						<imagedata>
							<xsl:copy-of select="($screen/d:imagedata[not(@role)][@fileref] | $any[not($screen)])[1]/@*[name() = 'fileref' or name() = 'contentwidth' or name() = 'contentdepth']"/>
						</imagedata>
					</imageobject>
				</xsl:if>
				<xsl:if test="$print">
					<imageobject>
						<imagedata role="print">
							<xsl:copy-of select="$print/@*[name() = 'fileref' or name() = 'scalefit' or name() = 'contentwidth' or name() = 'contentdepth']"/>
						</imagedata>
					</imageobject>
				</xsl:if>
			</mediaobject>
		</xsl:if>
	</xsl:template>

</xsl:stylesheet>
